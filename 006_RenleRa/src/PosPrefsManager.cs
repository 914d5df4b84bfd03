/*
 * The player's display, language and audio settings, kept in PlayerPrefs.
 */
using UnityEngine;

public static class PosPrefsManager
{
	/// <summary>
	/// Booleans are stored as the int 1 or 0, and any stored value other than 1 reads as false.
	/// VSync and FPS default to off.
	/// </summary>
	public static bool GetDisplayVSync() { return PlayerPrefs.GetInt("DisplayVSync", 0) == 1; }
	public static void SetDisplayVSync(bool value) { PlayerPrefs.SetInt("DisplayVSync", value ? 1 : 0); }

	public static bool GetDisplayFPS() { return PlayerPrefs.GetInt("DisplayFPS", 0) == 1; }
	public static void SetDisplayFPS(bool value) { PlayerPrefs.SetInt("DisplayFPS", value ? 1 : 0); }

	/// <summary>
	/// The stored integer comes back unchecked, 0 when unset.
	/// </summary>
	public static int GetDisplayAA() { return PlayerPrefs.GetInt("DisplayAA", 0); }
	public static void SetDisplayAA(int value) { PlayerPrefs.SetInt("DisplayAA", value); }

	/// <summary>
	/// Falls back to PosTranslator's default language when unset. GUI2TextFieldManager compares
	/// this value every frame, so setting it makes those texts translate again.
	/// </summary>
	public static string GetGameplayLanguage() { return PlayerPrefs.GetString("GameplayLanguage", PosTranslator.DefaultLanguage); }
	public static void SetGameplayLanguage(string value) { PlayerPrefs.SetString("GameplayLanguage", value); }

	/// <summary>
	/// All volumes default to 1 and are neither clamped on read nor on write.
	/// </summary>
	public static float GetAudioMaster() { return PlayerPrefs.GetFloat("AudioMaster", 1f); }
	public static void SetAudioMaster(float value) { PlayerPrefs.SetFloat("AudioMaster", value); }

	public static float GetAudioMusic() { return PlayerPrefs.GetFloat("AudioMusic", 1f); }
	public static void SetAudioMusic(float value) { PlayerPrefs.SetFloat("AudioMusic", value); }

	public static float GetAudioSFX() { return PlayerPrefs.GetFloat("AudioSFX", 1f); }
	public static void SetAudioSFX(float value) { PlayerPrefs.SetFloat("AudioSFX", value); }

	public static float GetAudioVoices() { return PlayerPrefs.GetFloat("AudioVoices", 1f); }
	public static void SetAudioVoices(float value) { PlayerPrefs.SetFloat("AudioVoices", value); }

	/// <summary>
	/// Vibration defaults to on, unlike the display flags.
	/// </summary>
	public static bool GetAudioVibration() { return PlayerPrefs.GetInt("AudioVibration", 1) == 1; }
	public static void SetAudioVibration(bool value) { PlayerPrefs.SetInt("AudioVibration", value ? 1 : 0); }

	/// <summary>
	/// The volume of sound effects: the master volume times the effects volume.
	/// </summary>
	public static float GetFullSFXVolume() { return GetAudioMaster() * GetAudioSFX(); }
}
