using System.Linq;
using Xunit;

public class PlayTests {
	[Fact]
	public void FirstLaunchWritesTheDefaultsAndShowsTheTitle(){
		Game game = new Game();
		string output = game.Play("show");
		Assert.StartsWith(" UITitleScreen ", Game.Shows(output)[0]);
		Assert.Contains("BestScoreTitleTextObject=0\n", output);
		Assert.Contains("CoinsTitleText=0\n", output);
		Assert.Contains("ads banner \n", output); //the ads config was asked for; not had, the ids are empty
		Assert.Equal("1", game.Pref("launched_before"));
		Assert.Equal("1", game.Pref("completed"));
	}

	[Fact]
	public void StartingAGameBuildsTheGridAndDealsThreeFigures(){
		string output = new Game().Play("show", "press UIStartGame", "wait 1", "show");
		string show = Game.Shows(output)[1];
		Assert.Contains("sound SoundFigureSlidesIn", output);
		Assert.StartsWith(" UILevelScreen\n", show);
		Assert.All(Game.Grid(show), row => Assert.Equal("..........", row));
		Assert.Matches(@"lift: 0=\w+ 1=\w+ 2=\w+\n", show);
	}

	[Fact]
	public void AFigureIsLiftedHighlightsItsCellsAndSnapsOrGoesBack(){
		//the Dot in slot 1 sits at the lift's middle, (0.3, -6.85); held, it rides 2.3 above the finger
		string output = Game.Saved("", "Square2", "Dot", "Line2H").Play(
			"down 0.3 -6.85", "move 0.5 -0.8", "show", "up 0.5 -0.8", "drag 0 0 9", "drag 2 0 9", "wait 1", "show");
		string[] shows = Game.Shows(output);
		Assert.Equal(".....+....", Game.Grid(shows[0])[4]);
		Assert.Contains("held: Dot", shows[0]);
		Assert.Equal(new[]{"22........", "22........", "..........", "..........", ".....1...."}, Game.Grid(shows[1]).Take(5));
		// Points for placed cells: 1 for the Dot plus 4 for the Square2.
		Assert.Contains("CurrentScoreTextObject=5\n", shows[1]);
		Assert.Contains("sound SoundFigureReturnesBack", output); //the Line2H on taken cells
		Assert.Contains("lift: 2=Line2H\n", shows[1]);
	}

	[Theory]
	[InlineData(false, "11", "1")] //a row: 10 points and a coin
	[InlineData(true, "41", "2")] //a row and a column at once: 20 points, a bonus of 10 a line, 2 coins
	public void FullLinesBurstForScoreAndCoins(bool column, string score, string coins){
		// With the nine "1........." rows, the Dot at 0,0 completes both row 0 and column 0.
		string grid = (column ? string.Concat(Enumerable.Repeat("1.........\n", 9)) : "") + ".111111111";
		string show = Game.Shows(Game.Saved(grid, "Dot", "Dot").Play("drag 0 0 0", "wait 2", "show"))[0];
		Assert.All(Game.Grid(show), row => Assert.Equal("..........", row));
		Assert.Contains("CurrentScoreTextObject=" + score + "\n", show);
		Assert.Contains("CoinsGameText=" + coins + "\n", show);
	}

	[Fact]
	public void ThreeNewFiguresComeOnceAllArePlaced(){
		// Placing the last figure on the lift deals three new ones.
		string show = Game.Shows(Game.Saved("", "Dot").Play("drag 0 0 0", "wait 1", "show"))[0];
		Assert.Matches(@"lift: 0=\w+ 1=\w+ 2=\w+\n", show);
	}
}
