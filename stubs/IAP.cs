// Stand-in for the in-app store. It answers unpaid; only a test's own call to Pays makes it pay.
using System;
using UnityEngine;

public class IAP : MonoBehaviour {
	private static bool _Pays = false;
	private static bool _AdsRemoved = false, _Coins2X = false; //paid non-consumables
	private static readonly int[] CoinPacks = {200, 500, 1000};

	public static void Pays(){
		_Pays = true;
	}

	public void BuyRemoveAds(){
		if(Paid("remove ads")){
			_AdsRemoved = true;
			GameManager.Instance.OnAdsRemoved();
		}
	}

	public void BuyDoubleCoins(){
		if(Paid("double coins")){
			_Coins2X = true;
			GameManager.Instance.OnCoins2XPurchased();
		}
	}

	public void BuyConsumable(int id){
		if(Paid("coins " + CoinPacks[id])){
			GameManager.Instance.OnCoinsPurchased(CoinPacks[id]);
		}
	}

	public void RestorePurchases(){
		Console.WriteLine("store restore");
		if(_AdsRemoved){
			GameManager.Instance.OnAdsRemoved();
		}
		if(_Coins2X){
			GameManager.Instance.OnCoins2XPurchased();
		}
	}

	private static bool Paid(string item){
		Console.WriteLine("store " + item + (_Pays ? ": paid" : ": not paid"));
		return _Pays;
	}
}
