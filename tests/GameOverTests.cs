/*
 * Drives a saved game into a state where no figure on the lift fits, then checks the game-over
 * screen and its header, the revive by coins or by video that clears a 5x5 area, and the later
 * game over that leads to the title. Starting from a saved grid keeps the outcome independent of
 * which figures are dealt.
 */
using System.Linq;
using Xunit;

public class GameOverTests {
	[Theory]
	[InlineData(0, "New High Score!")]
	[InlineData(5, "No Moves Left")]
	public void WhenNoFigureFitsTheGameIsOver(int best, string header){
		Game game = Game.Stuck(0).With("best_score=" + best);
		string output = game.Play("drag 0 0 0", "wait 1", "show");
		string show = Game.Shows(output)[0];
		Assert.StartsWith(" UILevelScreen UIGameOverScreen ", show);
		Assert.Contains("BestScoreGameOverTextObject=1\n", show);
		Assert.Contains("BestScoreGameOverHeader=" + header + "\n", show);
		Assert.Contains("analytics died ", output);
		Assert.Contains("ads static interstitial", output);
		// Placing the Dot scores 1, so a best of 0 becomes 1 under the new-high-score header,
		// while a best of 5 stays 5.
		Assert.Equal(best > 1 ? best.ToString() : "1", game.Pref("best_score"));
		Assert.Equal("1", game.Pref("completed"));
	}

	[Fact]
	public void AFigureThatFitsOnlyAsItStandsKeepsTheGameGoing(){
		//a Corner2UL fits at the top left, its mirror image nowhere
		string grid = "..1.1.1.1.\n" + string.Join("\n", Game.Checkerboard.Split('\n').Skip(1));
		string show = Game.Shows(Game.Saved(grid, "Corner2UL").Play("press UIShowNextMove", "wait 1", "show"))[0];
		Assert.StartsWith(" UILevelScreen\n", show);
	}

	//a 5x5 area is cleared somewhere within columns and rows 1 to 7
	static void Revived(string show){
		Assert.StartsWith(" UILevelScreen\n", show);
		Assert.Equal(5, Game.Grid(show).Count(row => row.Contains(".....")));
	}

	[Fact]
	public void ReviveForCoinsClearsAnAreaAndAfterItGameOverGoesToTheTitle(){
		// 250 coins minus the 200 a revive costs leaves 50, and the game over after one more drag
		// goes to the title instead.
		string output = Game.Stuck(250).Play("drag 0 0 0", "wait 1", "press ReviveCoins", "wait 1", "show", "drag 1 3 5", "wait 1", "show");
		string[] shows = Game.Shows(output);
		Revived(shows[0]);
		Assert.Contains("CoinsGameText=50\n", shows[0]);
		Assert.StartsWith(" UITitleScreen ", shows[1]);
		Assert.Contains("ads interstitial", output.Substring(output.IndexOf("CoinsGameText=50")));
	}

	[Fact]
	public void ReviveForCoinsWithTooFewDoesNothing(){
		// 199 is one coin short of the cost, so the screen and the coins stay as they were.
		string show = Game.Shows(Game.Stuck(199).Play("drag 0 0 0", "wait 1", "press ReviveCoins", "wait 1", "show"))[0];
		Assert.StartsWith(" UILevelScreen UIGameOverScreen ", show);
		Assert.Contains("CoinsGameText=199\n", show);
	}

	[Fact]
	public void ReviveAfterAVideo(){
		string output = Game.Stuck(0).Play("drag 0 0 0", "wait 1", "press ReviveVideo", "wait 1", "show");
		Assert.Contains("ads video", output);
		Revived(Game.Shows(output)[0]);
	}
}
