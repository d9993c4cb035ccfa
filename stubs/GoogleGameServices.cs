// Stand-in for Google Play Games: keeps the best score reported and shows it as the leaderboard.
using System;

public class GoogleGameServices {
	private int _BestScore;

	public void ReportScore(int score){
		if(score > this._BestScore){
			this._BestScore = score;
		}
	}

	public void ShowLeaderboard(){
		Console.WriteLine("leaderboard best " + this._BestScore);
	}
}
