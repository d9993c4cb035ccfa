using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class SaveTests {
	//the score, the grid and the figures on the lift (which close up to the left when loaded)
	static string[] State(string show){
		return Game.Grid(show).Concat(show.Split('\n').Where(l => l.StartsWith("CurrentScoreTextObject=") || l.StartsWith("lift:"))
			.Select(l => Regex.Replace(l, @"\d=", ""))).ToArray();
	}

	[Fact]
	public void AGameLeftMidPlayComesBackWhole(){
		Game game = new Game();
		//sent to the background, then paused: only the background saved it
		string left = Game.Shows(game.Play("press UIStartGame", "wait 1", "drag 0 0 9", "wait 1", "show", "background", "press UIPause"))[0];
		// Relaunched: the first show must match the left game, and the drag must change it.
		string[] shows = Game.Shows(game.Play("show", "drag 0 5 5", "wait 1", "show"));
		Assert.Equal(State(left), State(shows[0]));
		Assert.NotEqual(State(shows[0]), State(shows[1]));
		//closed during play
		Assert.Equal(State(shows[1]), State(Game.Shows(game.Play("show"))[0]));
	}

	[Fact]
	public void WhenTheSaveCannotBeReadNewFiguresAreDealt(){
		Game game = new Game();
		// Paused with no background before the run ends, so the next launch deals three fresh
		// figures.
		game.Play("press UIStartGame", "wait 1", "press UIPause");
		Assert.Matches(@"lift: 0=\w+ 1=\w+ 2=\w+\n", Game.Shows(game.Play("wait 1", "show"))[0]);
	}
}
