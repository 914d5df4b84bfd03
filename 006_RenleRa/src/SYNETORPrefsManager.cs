/*
 * The card skins the player chose, kept in PlayerPrefs.
 */
using UnityEngine;

public static class SYNETORPrefsManager
{
	/// <summary>
	/// "CardFront" or "CardFront_Intricate", the card front in Interfaces/Skins/CardFronts.
	/// </summary>
	public static string GetCardFrontSkin() { return PlayerPrefs.GetString("CardFrontSkin", "CardFront"); }
	public static void SetCardFrontSkin(string value) { PlayerPrefs.SetString("CardFrontSkin", value); }

	/// <summary>
	/// Whether a tournament's own card front skin replaces the chosen one.
	/// </summary>
	public static bool GetCustomCardSkin() { return PlayerPrefs.GetInt("CustomCardSkin", 1) == 1; }
	public static void SetCustomCardSkin(bool value) { PlayerPrefs.SetInt("CustomCardSkin", value ? 1 : 0); }
}
