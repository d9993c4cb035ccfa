// Stand-in for the ad network: keeps the ad unit ids and prints what it would show with which id.
using System;

public class GameAds {
	private string _BannerId, _InterstitialId, _StaticInterstitialId, _VideoId;

	public void InitAdmob(string bannerId, string interstitialId, string staticInterstitialId, string videoId){
		this._BannerId = bannerId;
		this._InterstitialId = interstitialId;
		this._StaticInterstitialId = staticInterstitialId;
		this._VideoId = videoId;
		if(GameManager.AdsEnabled){
			Console.WriteLine("ads banner " + bannerId);
		}
	}

	public void ShowInterstitial(){
		Console.WriteLine("ads interstitial " + this._InterstitialId);
	}

	public void ShowStaticInterstitial(){
		Console.WriteLine("ads static interstitial " + this._StaticInterstitialId);
	}

	public void LoadVideo(){
		Console.WriteLine("ads load video " + this._VideoId);
	}

	public void RemoveBanner(){
		Console.WriteLine("ads remove banner " + this._BannerId);
	}

	//The video plays to its end.
	public void ShowRewardBasedVideo(int reward){
		Console.WriteLine("ads video " + this._VideoId);
		GameManager.Instance.OnVideoWatched();
	}
}
