/*
 * Holds on/off flags for music and for sound effects and applies them as category volumes through
 * AudioController. Initialize reads both flags from PlayerPrefs, defaulting to on, but sets no
 * volume; UpdateAudioVolume applies them. The toggles flip a flag, apply it and save it, while
 * Mute and Unmute apply it without saving.
 */
using Calvano.Util;
using UnityEngine;

public class AudioManager
{
	private static bool _initialized;
	
	/// <summary>
	/// PlayerPrefs keys for the two flags, stored as ints through PlayerPrefsUtil.
	/// </summary>
	private static string MUSIC_PREFS = "music";
	private static string SFX_PREFS = "sfx";

	private static bool _isMusicOn;
	private static bool _isSFXOn;

	public static bool isMusicOn	{ get { return _isMusicOn; } }
	public static bool isSFXOn		{ get { return _isSFXOn; } }
	
	#region Initialization Methods ************************************************************************************
	public static void Initialize()
	{
		if (!_initialized)
		{
			SetProperties();
		}
	}

	#endregion

	#region Public Methods ********************************************************************************************
	public static void ToggleMusic()
	{
		if (_isMusicOn)
		{
			MuteMusic();
		}
		else
		{
			UnmuteMusic();
		}

		// Saved after the flip, so the new state is stored; for example, music on leads to
		// MuteMusic, and false is saved.
		PlayerPrefsUtil.SaveBoolFromInt(MUSIC_PREFS, _isMusicOn);
	}

	public static void MuteMusic()
	{
		_isMusicOn = false;
		AudioController.SetCategoryVolume("Music", 0f);
	}

	public static void UnmuteMusic()
	{
		_isMusicOn = true;
		AudioController.SetCategoryVolume("Music", 1f);
	}

	public static void ToggleSFX()
	{
		if (_isSFXOn)
		{
			MuteSFX();
		}
		else
		{
			UnmuteSFX();
		}
		
		PlayerPrefsUtil.SaveBoolFromInt(SFX_PREFS, _isSFXOn);
	}

	/// <summary>
	/// The SFX flag covers four categories, UI, SFX, Ambience and VO, which are all set to 0 or all
	/// set to 1 together.
	/// </summary>
	public static void MuteSFX()
	{
		_isSFXOn = false;

		AudioController.SetCategoryVolume("UI", 0f);
		AudioController.SetCategoryVolume("SFX", 0f);
		AudioController.SetCategoryVolume("Ambience", 0f);
		AudioController.SetCategoryVolume("VO", 0f);
	}

	public static void UnmuteSFX()
	{
		_isSFXOn = true;

		AudioController.SetCategoryVolume("UI", 1f);
		AudioController.SetCategoryVolume("SFX", 1f);
		AudioController.SetCategoryVolume("Ambience", 1f);
		AudioController.SetCategoryVolume("VO", 1f);
	}
	
	public static void Play(string name)
	{
		AudioController.Play(name);
	}
	
	/// <summary>
	/// Reapplies the current flags without changing or saving them.
	/// </summary>
	public static void UpdateAudioVolume()
	{
		if (_isMusicOn)
		{
			UnmuteMusic();
		}
		else
		{
			MuteMusic();
		}

		if (_isSFXOn)
		{
			UnmuteSFX();
		}
		else
		{
			MuteSFX();
		}
	}
	#endregion
	
	#region Private Methods *******************************************************************************************
	private static void SetProperties()
	{
		_initialized = true;
		_isMusicOn = PlayerPrefsUtil.GetBoolFromInt(MUSIC_PREFS, true);
		// Missing keys default to true, so on first run music and sound effects are both on.
		_isSFXOn = PlayerPrefsUtil.GetBoolFromInt(SFX_PREFS, true);
	}
	#endregion
}
