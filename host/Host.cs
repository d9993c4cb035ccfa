// The engine's part of the player: builds scene "main" in code, runs 60 frames a game second,
// turns typed commands into touches, keys and button presses, and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Time moves only when Frame runs, a sixtieth of a second each; objects, scripts and coroutines
/// live in SceneManager's lists.
/// </summary>
public static class Host {
	// Each screen or popup, hidden at start, and the buttons and panels on it.
	static readonly string[][] Screens = {
		new[]{"UITitleScreen", "UITitleScreenOverlay", "UITitleScreenNoAdsPanel", "MuteBtnTitleScreen", "UnmuteBtnTitleScreen"},
		new[]{"UILevelScreen"},
		new[]{"UIPauseScreen", "UIPauseScreenOverlay", "PauseOverlay", "PausePanel", "MuteBtnPauseScreen", "UnmuteBtnPauseScreen"},
		new[]{"UIGameOverScreen", "UIGameOverScreenOverlay", "UIGameOverScreenNoAdsPanel"},
		new[]{"StoreUI", "RemoveAdsBtn", "Coins2XBtn", "RestorePurchasesBtn"},
		new[]{"SettingsUI", "SettingsButtonX", "SettingsButtonBack", "SoundOnBtn", "SoundOffBtn", "MusicOnBtn", "MusicOffBtn"},
		new[]{"HelpUI"}, new[]{"RatePopup"}, new[]{"QuitPopup"}
	};
	/// <summary>
	/// With the lift at x 0.3, a figure at x 4.0 gives round(3.7 / 3.7) + 1, slot 2.
	/// </summary>
	const float SlotStep = 3.7f; // lift slots apart

	public static void Main(string[] args){
		// Preferences load before building, as AddComponent sends Awake at once; the default file
		// is PlayerPrefs.txt.
		PlayerPrefs.Open(args.Length > 0 ? args[0] : "PlayerPrefs.txt");
		BuildScene("main");
		Wait(0.5f); //the game starts
		string line;
		// Application.Quit ends the loop before the next read.
		while(!Application.Quitting && (line = Console.ReadLine()) != null){
			// Empty entries are dropped, so extra spaces do no harm and a blank line gives an
			// empty array.
			Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}
		Send("OnApplicationQuit");
	}

	/// <summary>
	/// Cases that return ran their own frames or only print; press, key and background fall through
	/// to one Frame, in which their change is seen.
	/// </summary>
	static void Command(string[] c){
		if(c.Length == 0) return;
		switch(c[0]){
		case "wait":
			Wait(Number(c[1]));
			return;
		case "press":
			// Only a public GameManager method passes; later words become int arguments, so press
			// X 2 calls X(2).
			if(typeof(GameManager).GetMethod(c[1]) == null){
				Console.WriteLine("no button " + c[1]);
			} else {
				GameManager.Instance.Send(c[1], c.Skip(2).Select(n => (object)int.Parse(n)).ToArray());
			}
			break;
		case "key":
			Input.Key = Enum.Parse<KeyCode>(c[1], true);
			break;
		case "down": case "move": case "up":
			Touch(c[0] == "down" ? TouchPhase.Began : c[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended, new Vector3(Number(c[1]), Number(c[2])));
			return;
		case "drag":
			Drag(int.Parse(c[1]), int.Parse(c[2]), int.Parse(c[3]));
			return;
		case "background":
			Send("OnApplicationPause", true);
			break;
		case "show":
			Frame();
			Show();
			return;
		default:
			Console.WriteLine("unknown command " + c[0]);
			return;
		}
		Frame();
	}

	static float Number(string s){
		// Invariant culture parses 0.5 the same in any locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Wait(float seconds){
		// Rounded to frames, at least one: 0.5 gives 30, 0.01 gives 1, 0 still 1.
		for(int i = Math.Max(1, (int)Math.Round(seconds * 60)); i > 0; i--) Frame();
	}

	static void Frame(){
		Time.frameCount++;
		// Scripts added during this frame get no calls until the next.
		MonoBehaviour[] scripts = SceneManager.Scripts.ToArray();
		foreach(MonoBehaviour s in scripts){
			// Start comes once, in the first frame the object is active in the hierarchy, before
			// that frame's updates; prefabs under their inactive parent never start.
			if(!s.Started && s.gameObject.activeInHierarchy){
				s.Started = true;
				s.Send("Start");
			}
		}
		// Every script's FixedUpdate comes before any Update.
		foreach(string message in new[]{"FixedUpdate", "Update"}){
			foreach(MonoBehaviour s in scripts){
				if(s.Started && s.gameObject.activeInHierarchy) s.Send(message);
			}
		}
		// A coroutine started in this frame holds this frameCount, so Ready waits for the next
		// frame.
		foreach(Coroutine c in SceneManager.Coroutines.ToArray()){
			if(c.Ready() && !c.Step()) SceneManager.Coroutines.Remove(c);
		}
		// A LoadScene from this frame clears every object here and BuildScene rebuilds.
		SceneManager.EndFrame(BuildScene);
		// Touches and the key last one frame.
		Input.touches = new Touch[0];
		Input.Key = null;
	}

	/// <summary>
	/// Reaches inactive and unstarted scripts too.
	/// </summary>
	static void Send(string message, params object[] args){
		foreach(MonoBehaviour s in SceneManager.Scripts.ToArray()) s.Send(message, args);
	}

	static void Touch(TouchPhase phase, Vector3 at){
		Input.touches = new[]{ new Touch { phase = phase, position = at } };
		Frame();
	}

	// A finger takes the figure in the slot and lets go where the top-left corner of its blocks is over the cell.
	static void Drag(int slot, int col, int row){
		// A figure is on the lift when its x scale is not exactly 1; its slot comes from its x.
		GameObject figure = Figures().FirstOrDefault(f => !Held(f) && Slot(f) == slot);
		List<GameObject> cells = Cells();
		if(figure == null || cells.Count == 0){
			Console.WriteLine("no figure in slot " + slot);
			Frame();
			return;
		}
		Frame(); //the finger comes
		Vector3 start = figure.transform.position;
		// Counting from the grid's lowest x and y, col 0 row 0 is bottom-left: with cells from
		// (-3, -2), col 2 row 1 is (-1, -1).
		Vector3 cell = new Vector3(cells.Min(o => o.transform.position.x) + col, cells.Min(o => o.transform.position.y) + row);
		Touch(TouchPhase.Began, start);
		// Blocks is read after the Began frame: figure (3.7, -6.85), Blocks (3.2, -6.35) and cell
		// (-1, -1) put the finger at (-0.5, -1.5).
		Vector3 to = start + (cell - figure.transform.Find("Blocks").position);
		Touch(TouchPhase.Moved, to);
		Touch(TouchPhase.Ended, to);
	}

	static IEnumerable<GameObject> Live(){
		return SceneManager.Objects.Where(o => o.activeInHierarchy);
	}

	// The grid's cells, top row first, each row from the left.
	static List<GameObject> Cells(){
		return Live().Where(o => o.GetComponent<MapBlock>() != null)
			.OrderByDescending(o => o.transform.position.y).ThenBy(o => o.transform.position.x).ToList();
	}

	static IEnumerable<GameObject> Figures(){
		return Live().Where(o => o.GetComponent<FigureObjectProperties>() != null);
	}

	static bool Held(GameObject figure){
		return figure.transform.localScale.x == 1f;
	}

	static int Slot(GameObject figure){
		return (int)Mathf.Round((figure.transform.position.x - Find("Lift").transform.position.x) / SlotStep) + 1;
	}

	static string FigureName(GameObject figure){
		return figure.GetComponent<FigureObjectProperties>().AssociatedFigure.Name;
	}

	static GameObject Find(string name){
		return SceneManager.Objects.Find(o => o.name == name);
	}

	static void Show(){
		// A name shows only when it and all its parents are active, so a panel of a hidden screen
		// is left out.
		Console.WriteLine("screens:" + string.Concat(Screens.SelectMany(s => s).Where(n => Find(n).activeInHierarchy).Select(n => " " + n)));
		// Hidden Text objects print as well.
		foreach(GameObject o in SceneManager.Objects){
			Text t = o.GetComponent<Text>();
			if(t != null) Console.WriteLine(o.name + "=" + t.text);
		}
		Color bg = Camera.main.backgroundColor;
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "background {0:0.00},{1:0.00},{2:0.00}", bg.r, bg.g, bg.b));
		List<GameObject> cells = Cells();
		Console.WriteLine("grid");
		// Rows group by exact y and keep Cells' order, top row first.
		foreach(IGrouping<float, GameObject> row in cells.GroupBy(o => o.transform.position.y)){
			Console.WriteLine(string.Concat(row.Select(o => {
				SpriteRenderer r = o.GetComponent<SpriteRenderer>();
				// No sprite prints a dot, half alpha (a highlight) prints +, else the sprite name:
				// a dot for an empty cell, a digit for a candy.
				return r.sprite == null ? "." : r.color.a < 1f ? "+" : r.sprite.name;
			})));
		}
		Console.WriteLine("lift:" + string.Concat(Figures().Where(f => !Held(f)).OrderBy(Slot).Select(f => " " + Slot(f) + "=" + FigureName(f))));
		foreach(GameObject f in Figures().Where(Held)) Console.WriteLine("held: " + FigureName(f));
	}

	static void BuildScene(string scene){
		new GameObject("Main Camera").AddComponent<Camera>();
		Transform prefabs = new GameObject("Prefabs").transform;
		// Under this inactive parent, prefab scripts never start or update; Instantiate copies
		// have no parent.
		prefabs.gameObject.SetActive(false);
		// Its Awake runs here, before the loop fills its fields.
		GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
		// Each object takes its field's name, which Screens and Find rely on.
		foreach(FieldInfo f in typeof(GameManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)){
			if(f.FieldType == typeof(Text)){
				f.SetValue(game, Make(f.Name, typeof(Text)).GetComponent<Text>());
			} else if(f.FieldType == typeof(Transform)){
				f.SetValue(game, Make(f.Name).transform);
			} else if(f.FieldType == typeof(GameObject[])){
				f.SetValue(game, MakeArray(f.Name, prefabs));
			} else {
				f.SetValue(game, MakeObject(f.Name, prefabs));
			}
		}
		game.Lift.position = new Vector3(0.3f, -6.85f);
		foreach(string[] screen in Screens){
			Transform parent = Find(screen[0]).transform;
			parent.gameObject.SetActive(false);
			// Hiding the first object hides the rest with it.
			foreach(string child in screen.Skip(1)) Find(child).transform.parent = parent;
		}
	}

	static GameObject Make(string name, params Type[] components){
		GameObject o = new GameObject(name);
		foreach(Type t in components) o.AddComponent(t);
		return o;
	}

	static GameObject MakeObject(string name, Transform prefabs){
		if(name == "PlaceholderBlock"){
			return Candy(name, ".", prefabs, typeof(MapBlock));
		} else if(name == "Frame"){
			GameObject frame = Make(name, typeof(BoxCollider2D), typeof(FigureObjectProperties));
			frame.tag = "Frame";
			frame.GetComponent<BoxCollider2D>().size = new Vector2(5f, 5f);
			frame.transform.parent = prefabs;
			Make("Blocks").transform.parent = frame.transform;
			return frame;
		} else if(name == "IAPObject"){
			return Make(name, typeof(IAP));
		} else if(name.StartsWith("Sound") && !name.EndsWith("Btn")){
			return Make(name, typeof(AudioSource));
		} else if(name.ToLowerInvariant().Contains("mutebtn")){
			return Make(name, typeof(Image));
		} else if(name.Contains("Text") || name.EndsWith("Header")){
			return Make(name, typeof(Text));
		}
		return Make(name);
	}

	static GameObject[] MakeArray(string name, Transform prefabs){
		switch(name){
		case "Blocks":
			return new[]{1, 2}.Select(id => {
				// Builder takes blocks[id % 2]: even figure ids get Block1, odd ones Block2.
				GameObject block = Candy("Block" + id, id.ToString(), prefabs, typeof(BlockProperties));
				block.GetComponent<BlockProperties>().SpriteId = id;
				return block;
			}).ToArray();
		case "Candies":
			return new[]{0, 1, 2}.Select(id => Candy("Candy" + id, id.ToString(), prefabs)).ToArray();
		case "Sliders":
			return Enumerable.Range(0, 3).Select(i => Make("Slider" + i, typeof(Animator))).ToArray();
		case "SoundsFigureSnappedToGrid":
			return Enumerable.Range(0, 4).Select(i => Make("SoundFigureSnappedToGrid" + i, typeof(AudioSource))).ToArray();
		// Any other array field also gets four bare objects, named after the field with 0 to 3
		// added.
		default: // Vagonetki, the lift's cars
			return Enumerable.Range(0, 4).Select(i => Make(name + i)).ToArray();
		}
	}

	// A prefab under the inactive parent with a sprite of that name.
	static GameObject Candy(string name, string sprite, Transform prefabs, params Type[] components){
		// The sprite is in place before MapBlock's Awake records it as the empty sprite.
		GameObject o = Make(name, typeof(SpriteRenderer));
		o.GetComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
		foreach(Type t in components) o.AddComponent(t);
		o.transform.parent = prefabs;
		return o;
	}
}
