using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class StoreTests {
	[Fact]
	public void TheStoreAnswersUnpaidAndNothingChanges(){
		string output = new Game().Play("press UIOpenStore", "press UINoAds", "press UIBuyDoubleCoins", "press UIBuyCoins 1", "press UIRestore",
			"show", "press UICloseStore", "show");
		Assert.Contains("store remove ads: not paid\n", output);
		Assert.Contains("store double coins: not paid\n", output);
		// Pack 1 is the 500-coin pack; unpaid, the coins stay 0 and both buttons remain in the
		// store.
		Assert.Contains("store coins 500: not paid\n", output);
		string[] shows = Game.Shows(output);
		Assert.EndsWith(" StoreUI RemoveAdsBtn Coins2XBtn", shows[0].Split('\n')[0]);
		Assert.Contains("CoinsTitleText=0\n", shows[0]);
		Assert.DoesNotContain("StoreUI", shows[1].Split('\n')[0]);
	}

	//Here the store pays: this test's own call, in this process, for this one run.
	[Fact]
	public void PaidPurchasesAreDeliveredAndKept(){
		// The bottom row lacks only its leftmost cell, so the Dot dropped at 0,0 bursts it.
		Game game = Game.Saved(".111111111", "Dot", "Dot");
		// Host runs in this process, where IAP.Pays reaches its static flag, so the proxy and the
		// console are set here rather than on a started process.
		Environment.SetEnvironmentVariable("http_proxy", game.Proxy);
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Console.SetIn(new StringReader(string.Join("\n", "press UIBuyDoubleCoins", "press UIBuyCoins 1", "press UINoAds", "press UIOpenStore",
			"show", "press UIRestore", "drag 0 0 0", "wait 1", "show", "press UIRestart", "wait 1", "press UIBackToTitleScreen")));
		IAP.Pays();
		Host.Main(new[]{game.Prefs});
		Console.SetOut(console);
		string[] shows = Game.Shows(output.ToString());
		Assert.DoesNotMatch("RemoveAdsBtn|Coins2XBtn", shows[0].Split('\n')[0]); //nothing more of those to buy
		// Coins bought after doubling arrive as 500, not doubled.
		Assert.Contains("CoinsTitleText=500\nCoinsGameText=500\n", shows[0]);
		Assert.Equal(2, output.ToString().Split("ads remove banner").Length - 1); //bought, then restored
		Assert.Contains("CoinsGameText=502\n", shows[1]); //2 coins a line
		Assert.DoesNotContain("ads interstitial", output.ToString()); //not at restart nor back at the title
		string relaunched = game.Play("press UIOpenStore", "show");
		Assert.EndsWith(" StoreUI", Game.Shows(relaunched)[0].Split('\n')[0]); //the title, its store without them
		Assert.DoesNotContain("ads banner", relaunched);
	}

	[Fact]
	public void TheLeaderboardShowsTheBestScoreReported(){
		string output = Game.Saved("", "Dot", "Dot").Play("drag 0 0 0", "wait 1", "press UIPause", "press UILeaderBoard");
		Assert.Contains("leaderboard best 1\n", output);
	}

	[Fact]
	public void AdUnitIdsComeFromTheAdsConfigServer(){
		// Climbs up from the build output to the folder that holds stubs, to find the ads config
		// server.
		string root = AppContext.BaseDirectory;
		while(!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
		ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", "ads-config", "server.py") + "\" 0"){
			RedirectStandardOutput = true
		};
		using(Process server = Process.Start(start)){
			Game game = new Game();
			// The server's first output line carries its port as the second word.
			game.Proxy = "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(' ')[1];
			string output = game.Play("press UIStartGame", "wait 1", "press UIRestart", "wait 1", "press UIBackToTitleScreen");
			server.Kill();
			Assert.Contains("analytics flex_ads dummy=1\nads banner B\n", output);
			// Both the restart and the return to the title show the interstitial with the served
			// id.
			Assert.Equal(2, output.Split("ads interstitial I1\n").Length - 1);
			Assert.Contains("ads load video V\n", output);
		}
	}
}
