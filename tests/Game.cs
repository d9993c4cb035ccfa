// Plays the game as a user does: the host in a fresh process on its own PlayerPrefs file.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

public class Game {
	/// <summary>
	/// Each Game gets its own temp prefs file, so tests never share saved state.
	/// </summary>
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	public string Proxy = "http://127.0.0.1:1"; // nothing answers there: the ads config is not had

	public Game(string prefs = ""){
		// Overwrites the file, so a Game starts from exactly these prefs.
		File.WriteAllText(this.Prefs, prefs);
	}

	// A game left mid-play: the grid top row first (rows left out are empty), the figures on the lift.
	public static Game Saved(string grid, params string[] figures){
		string[] rows = grid.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		// Rows are padded with empty ones on top to ten, then reversed so the save starts at the
		// bottom row. For ".111111111", the first ten cells are 0,1,1,1,1,1,1,1,1,1.
		string cells = string.Concat(Enumerable.Repeat("..........", 10 - rows.Length).Concat(rows).Reverse()
			.SelectMany(row => row.Select(c => (c == '.' ? "0" : c.ToString()) + ",")));
		// Each figure is saved as its index in Builder.FigureNames; an unknown name gives -1.
		string lift = string.Concat(figures.Select(f => Array.IndexOf(Builder.FigureNames, f) + ","));
		return new Game("launched_before=1\ncompleted=0\nsave=0;" + cells + ";" + lift + ";\n");
	}

	//free cells stand apart: a Dot fits, at 0,0 too; a Square3 does not
	public static readonly string Checkerboard = string.Concat(Enumerable.Range(0, 10).Select(k => k % 2 == 0 ? "1.1.1.1.1.\n" : ".1.1.1.1.1\n"));

	public static Game Stuck(int coins){
		// Placing the Dot at 0,0 completes no line, and then neither Square3 fits, so the game
		// ends.
		return Saved(Checkerboard, "Dot", "Square3", "Square3").With("coins=" + coins);
	}

	public Game With(string pref){
		// Pref reads the last line for a key, so a later With overrides an earlier value.
		File.AppendAllText(this.Prefs, pref + "\n");
		return this;
	}

	public string Play(params string[] commands){
		// A fresh process per run, so static state such as the IAP stub's starts anew.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Host).Assembly.Location + "\" \"" + this.Prefs + "\""){
			RedirectStandardInput = true, RedirectStandardOutput = true
		};
		start.Environment["http_proxy"] = this.Proxy;
		using(Process host = Process.Start(start)){
			host.StandardInput.Write(string.Join("\n", commands) + "\n");
			// Closing input marks the end of the command list.
			host.StandardInput.Close();
			// Output is read to its end before waiting, so a full pipe cannot stall the host.
			string output = host.StandardOutput.ReadToEnd();
			host.WaitForExit();
			return output;
		}
	}

	public string Pref(string key){
		// The last line for the key wins; Last throws if the key was never written.
		return File.ReadAllLines(this.Prefs).Last(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
	}

	// What each `show` printed, from the visible screens on.
	public static string[] Shows(string output){
		// Skip(1) drops whatever was printed before the first show.
		return output.Split("screens:").Skip(1).ToArray();
	}

	public static string[] Grid(string show){
		// The ten rows after "grid", top row first; index 9 is the bottom row.
		return show.Split('\n').SkipWhile(l => l != "grid").Skip(1).Take(10).ToArray();
	}
}
