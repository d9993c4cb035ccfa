/*
 * Wraps PlayerPrefs so a missing key reads as 0 or an empty string; keys pass through unchanged.
 */
using UnityEngine;

//Coins, best score, purchases and the saved game.
public static class PlayerPrefs2 {
	public static int GetInt(string key){
		return PlayerPrefs.GetInt(key, 0);
	}

	public static void SetInt(string key, int value){
		PlayerPrefs.SetInt(key, value);
	}

	public static string GetString(string key){
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void SetString(string key, string value){
		PlayerPrefs.SetString(key, value);
	}
}
