/*
 * Keeps the sounds, music and voices toggles in static fields backed by PlayerPrefs. The first
 * getter call loads all three. Each setter writes its toggle and saves at once. The music setter
 * also switches main-menu music unless the game is loading.
 */
using UnityEngine;

public static class AudioSettings {
	private const string PREFS_KEY_SOUNDS = "settings_sounds_enabled";
	private const string PREFS_KEY_MUSIC = "settings_music_enabled";
	private const string PREFS_KEY_VOICES = "settings_voices_enabled";
	private static bool loadedSettings = false;

	private static bool soundsEnabled = true;
	public static bool SoundsEnabled {
		get {
			if (!loadedSettings) {
				Load();
			}
			return soundsEnabled;
		}
		set {
			soundsEnabled = value;
			PlayerPrefs.SetInt(PREFS_KEY_SOUNDS, soundsEnabled ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	private static bool musicEnabled = true;
	public static bool MusicEnabled {
		get {
			if (!loadedSettings) {
				Load();
			}
			return musicEnabled;
		}
		set {
			musicEnabled = value;
			PlayerPrefs.SetInt(PREFS_KEY_MUSIC, musicEnabled ? 1 : 0);
			PlayerPrefs.Save();

			// While Game.IsLoading is true, only the stored preference changes; main-menu music is
			// left alone.
			if (!Game.IsLoading) {
				if (musicEnabled) {
					MainMenu.EnableMusic();
				} else {
					MainMenu.DisableMusic();
				}
			}
		}
	}

	private static bool voicesEnabled = true;
	public static bool VoicesEnabled {
		get {
			if (!loadedSettings) {
				Load();
			}
			return voicesEnabled;
		}
		set {
			voicesEnabled = value;
			PlayerPrefs.SetInt(PREFS_KEY_VOICES, voicesEnabled ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public static void Load() {
		// Toggles are stored as 1 or 0. A missing key defaults to 1, so every toggle starts
		// enabled. Any stored value other than 1 reads as false.
		soundsEnabled = PlayerPrefs.GetInt(PREFS_KEY_SOUNDS, 1) == 1;
		musicEnabled = PlayerPrefs.GetInt(PREFS_KEY_MUSIC, 1) == 1;
		voicesEnabled = PlayerPrefs.GetInt(PREFS_KEY_VOICES, 1) == 1;
		loadedSettings = true;
	}

}
