/*
 * Exercises the menus and popups through the host: pause, escape handling, restart, mute and theme
 * settings that persist in the prefs file across launches, the rate popup and its timers, and the
 * test revive. Each test reads the visible screens from the first line of a show and the stored
 * prefs afterwards.
 */
using System.Linq;
using Xunit;

public class MenuTests {
	[Fact]
	public void PauseStopsPlayResumeGoesOnAndQuitSavesFirst(){
		Game game = Game.Saved("", "Dot", "Dot");
		// While paused, the drag is ignored; after resume, the same drag puts the Dot in the
		// bottom-left cell.
		string[] shows = Game.Shows(game.Play("press UIPause", "drag 0 0 0", "show", "press UIResume", "drag 0 0 0", "wait 1", "show",
			"press UIQuitApp", "show"));
		// The host stops on quit, so the last show never prints.
		Assert.Equal(2, shows.Length);
		Assert.StartsWith(" UILevelScreen UIPauseScreen ", shows[0]);
		Assert.Equal("..........", Game.Grid(shows[0])[9]);
		Assert.StartsWith(" UILevelScreen\n", shows[1]);
		Assert.Equal("1.........", Game.Grid(shows[1])[9]);
		// The save begins with the score, 1, then the cells from the bottom-left, where the Dot
		// now sits.
		Assert.StartsWith("1;1,", game.Pref("save"));
	}

	[Fact]
	public void EscapeClosesTheTopPanelInTurn(){
		// Escape opens the pause, closes settings back to it, leaves the pause for the title,
		// closes the store, then opens the quit popup and closes it.
		string[] shows = Game.Shows(Game.Saved("", "Dot").Play("key escape", "show", "press UIOpenSettingsFromPause", "key escape", "show",
			"key escape", "press UIOpenStore", "key escape", "show", "key escape", "show", "key escape", "show"));
		Assert.StartsWith(" UILevelScreen UIPauseScreen ", shows[0]);
		Assert.Equal(shows[0].Split('\n')[0], shows[1].Split('\n')[0]);
		Assert.Equal(" UITitleScreen UITitleScreenOverlay UITitleScreenNoAdsPanel MuteBtnTitleScreen UnmuteBtnTitleScreen", shows[2].Split('\n')[0]);
		Assert.EndsWith(" QuitPopup", shows[3].Split('\n')[0]);
		Assert.Equal(shows[2].Split('\n')[0], shows[4].Split('\n')[0]);
	}

	[Fact]
	public void RestartStartsANewGameAndKeepsTheBestScore(){
		Game game = Game.Saved("", "Dot", "Dot");
		string show = Game.Shows(game.Play("drag 0 0 0", "wait 0.5", "press UIRestart", "wait 1", "show"))[0];
		Assert.Contains("CurrentScoreTextObject=0\n", show);
		// The best of 1 set by the Dot survives the restart both on screen and in the prefs.
		Assert.Contains("BestScoreTextObject=1\n", show);
		Assert.Equal("..........", Game.Grid(show)[9]);
		Assert.Matches(@"lift: 0=\w+ 1=\w+ 2=\w+\n", show);
		Assert.Equal("1", game.Pref("best_score"));
	}

	[Fact]
	public void SoundAndMusicAreMutedAcrossLaunches(){
		Game game = new Game();
		string output = game.Play("press UIOpenSettingsFromHome", "show", "press UIMuteUnmute", "press UIMuteUnmuteMusic", "show",
			"press UICloseSettings", "press UIOpenStore");
		string[] shows = Game.Shows(output);
		Assert.EndsWith(" SettingsUI SettingsButtonX SoundOnBtn MusicOnBtn", shows[0].Split('\n')[0]);
		Assert.EndsWith(" SettingsUI SettingsButtonX SoundOffBtn MusicOffBtn", shows[1].Split('\n')[0]);
		Assert.DoesNotContain("sound ", shows[1]);
		// A second launch on the same prefs file still has both muted; settings opened from pause
		// carry a back button instead of the X.
		output = game.Play("press UIOpenSettingsFromPause", "show", "press UIMuteUnmute");
		Assert.EndsWith(" SettingsUI SettingsButtonBack SoundOffBtn MusicOffBtn", Game.Shows(output)[0].Split('\n')[0]);
		// Unmuting sound makes its own click audible, so the output ends with it.
		Assert.EndsWith("sound SoundClick\n", output);
	}

	[Theory]
	[InlineData("UIRateButton", "rate-yes", "2")]
	[InlineData("UIRateLater", "rate-later", "1")]
	[InlineData("UIRateNever", "rate-never", "2")]
	public void AfterEnoughPlayTheRatePopupShows(string button, string analytics, string hidden){
		// 720 seconds of play is enough for the popup to take the place of the static interstitial
		// at game over.
		Game game = Game.Stuck(0).With("sumtime=720");
		string output = game.Play("drag 0 0 0", "wait 1", "show", "press " + button, "show");
		string[] shows = Game.Shows(output);
		Assert.EndsWith(" RatePopup", shows[0].Split('\n')[0]);
		Assert.DoesNotContain("ads static interstitial", output);
		Assert.DoesNotContain("RatePopup", shows[1].Split('\n')[0]);
		Assert.Contains("analytics " + analytics + " ", output);
		Assert.Equal(button == "UIRateButton", output.Contains("open market://details?id=com.block.puzzle.candy"));
		// Rating or refusing hides the popup for good (2); later hides it for a while (1).
		Assert.Equal(hidden, game.Pref("ratehidden"));
	}

	[Theory]
	[InlineData("ratehidden=1\nsumtime=2000", "1")] //later: away until 3000 s of play, then counted anew
	[InlineData("ratehidden=1\nsumtime=3000", "0")]
	[InlineData("ratehidden=2\nsumtime=9000", "2")] //never
	public void LaterAndNeverKeepTheRatePopupAway(string prefs, string hidden){
		Game game = Game.Stuck(0).With(prefs);
		string show = Game.Shows(game.Play("drag 0 0 0", "wait 1", "show"))[0];
		Assert.StartsWith(" UILevelScreen UIGameOverScreen ", show);
		Assert.DoesNotContain("RatePopup", show.Split('\n')[0]);
		// The reset to 0 happens without the popup showing at that same game over.
		Assert.Equal(hidden, game.Pref("ratehidden"));
	}

	[Fact]
	public void TheThemeSwitchesDayAndNight(){
		Game game = new Game();
		string output = game.Play("show", "press UISetNightTheme", "show", "press UISwitchTheme", "show", "press UISwitchTheme", "show", "press UISetDayTheme", "show");
		// The four characters printed after background tell day (0.96) from night (0.14); a fresh
		// launch starts in day, and each switch flips it.
		Assert.Equal(new[]{"0.96", "0.14", "0.96", "0.14", "0.96"}, Game.Shows(output).Select(s => s.Split("background ")[1].Substring(0, 4)));
		Assert.Equal("day", game.Pref("theme"));
	}

	[Fact]
	public void PrivacyPolicyAndRateFromTheMenuOpenTheirPages(){
		string output = new Game().Play("press ShowPP", "press UIRateIt");
		Assert.Contains("open https://privacy.example/games-privacy-policy\n", output);
		// Rating from the menu logs rate-direct right after opening the store page.
		Assert.Contains("open market://details?id=com.block.puzzle.candy\nanalytics rate-direct ", output);
	}

	[Fact]
	public void ShowNextMoveEndsTheGameWhenNoFigureFits(){
		string show = Game.Shows(Game.Saved(Game.Checkerboard, "Square3").Play("press UIShowNextMove", "wait 1", "show"))[0];
		Assert.StartsWith(" UILevelScreen UIGameOverScreen ", show);
	}

	[Fact]
	public void TheTestReviveFillsEverySecondRowAndTheyBurst(){
		// Five full rows burst together: 5×10 points plus the bonus of 10 a line gives 100, and a
		// coin a line gives 5.
		string show = Game.Shows(new Game().Play("press UIStartGame", "wait 1", "press UIReviveOld", "wait 5", "show"))[0];
		Assert.All(Game.Grid(show), row => Assert.Equal("..........", row));
		Assert.Contains("CurrentScoreTextObject=100\n", show);
		Assert.Contains("CoinsGameText=5\n", show);
	}
}
