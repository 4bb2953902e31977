/*
 * Loads the announcer's voice clips from Resources and plays them through Utility.PlayVoice. The
 * eight fixed clips are loaded together on the first Preload or the first play, and the loaded
 * flag keeps that from happening twice. Round announcements are not cached: each call loads its
 * clip by name.
 */
using UnityEngine;

/// <summary>
/// The announcer's lines: loaded from Resources once, played when voices are enabled.
/// </summary>
public static class Announcer
{
	private const string RESOURCE_PATH = "audio/announcer/";

	private static AudioClip fall;
	private static AudioClip fallFast;
	private static AudioClip gameChanger;
	private static AudioClip perfectLaunch;
	private static AudioClip selectPowerup;
	private static AudioClip tutorialStart;
	private static AudioClip youWin;
	private static AudioClip youLose;
	private static bool loaded = false;

	public static void Preload()
	{
		if (loaded)
			return;

		fall = Load("fall");
		fallFast = Load("fall_fast");
		gameChanger = Load("game_changer");
		perfectLaunch = Load("perfect_launch");
		selectPowerup = Load("select_powerup");
		tutorialStart = Load("tutorial_start");
		youWin = Load("you_win");
		youLose = Load("you_lose");
		loaded = true;
	}

	private static AudioClip Load(string name)
	{
		// A path with no asset, or an asset that is not an AudioClip, yields null through the as
		// cast.
		return Resources.Load(RESOURCE_PATH + name, typeof(AudioClip)) as AudioClip;
	}

	private static void Play(AudioClip clip)
	{
		// Loading here lets every Play method work even if Preload was never called; after the
		// first time it returns at once.
		Preload();
		Utility.PlayVoice(clip);
	}

	public static void PlayFall(bool fast) { Play(fast ? fallFast : fall); }
	public static void PlayGameChanger() { Play(gameChanger); }
	public static void PlayPerfectLaunch() { Play(perfectLaunch); }
	public static void PlaySelectPowerup() { Play(selectPowerup); }
	public static void PlayTutorialStart() { Play(tutorialStart); }
	public static void PlayYouWin() { Play(youWin); }
	public static void PlayYouLose() { Play(youLose); }

	/// <summary>Round numbers count from zero, so round 0 plays "round_1".</summary>
	public static void PlayRoundStart(int round)
	{
		Play(Load("round_" + (round + 1)));
	}
}
