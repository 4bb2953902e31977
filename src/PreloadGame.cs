/*
 * Runs the startup sequence: it keeps the screen awake, optionally swaps in the HD atlas and
 * initialises audio, analytics, server, push notifications and ads. Next it loads the listed
 * scenes one after another and then the game level hidden. After that it preloads the main menu,
 * fades out the loading screen, and either starts the tutorial on a first launch or checks for an
 * ad. A first launch is found by an empty stored flag, which is written at once so later launches
 * count as played.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PreloadGame : MonoBehaviour
{
	public List<string> levelsToLoad = new List<string>();
	public List<string> debugLevels = new List<string>();
	public float fadeTime = 0.5f;
	
	private void Awake()
	{
		// disable lock screen if enabled
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	const string PREFS_KEY_HAS_PLAYED = "has_played";
	
	private IEnumerator Start()
	{
		if( Debug.isDebugBuild )
		{
			// debug builds are not sent to the app store (can't check the DEBUG preprocessor)
			// and can be safely preloaded along with release levels
			levelsToLoad.AddRange( debugLevels );
		}

		if( PerformanceSettings.UseHDAssets )
		{
			// replace small atlas with big one
			SwapHDAtlas();
		}

		// Set before any scene loads, so levels requested through Game.LoadLevel meanwhile are
		// queued rather than loaded straight away.
		Game.IsLoading = true;
		
		AudioSettings.Load();
		
		Announcer.Preload();
		
		// once-only checks
		bool hasPlayed = CheckAndSetHasPlayed();
		AnalyticsHelper.SessionStart(false, !hasPlayed);
		RateAppHelper.Init();

		Server.OnPreLoad( !hasPlayed );
		PushNotificationManager.Init();
		
		AdHelper.Preload( !hasPlayed );
		
		foreach( string level in levelsToLoad )
		{
			AsyncOperation asyncLoad = Application.LoadLevelAdditiveAsync(level);
		
			while( !asyncLoad.isDone ) 
			{
				yield return null;
			}
		}

		// Hidden load: cameras stay off until a game is brought up.
		yield return Game.LoadGameLevel(true);
		
		if( hasPlayed )
		{
			// Music starts here only for returning players; a first launch goes straight to the
			// tutorial.
			MainMenu.EnableMusic();
		}
		
		yield return MainMenu.PreLoad();

		LoadingScreen.Show(false,fadeTime);
		
		if( !hasPlayed )
		{
			ShowTutorial();
		}
		else 
		{
			AdHelper.CheckShouldShowAd();
		}
	}
	
	private void SwapHDAtlas()
	{
		GameObject atlasPrefab = Resources.Load("ui/HDAtlasSwap", typeof(GameObject)) as GameObject;
		Instantiate( atlasPrefab );
	}
	
	private bool CheckAndSetHasPlayed()
	{
		// The flag is saved immediately, so this returns false on the first launch and true
		// afterwards.
		string hasPlayed = PlayerPrefs.GetString(PREFS_KEY_HAS_PLAYED, string.Empty );

		if( string.IsNullOrEmpty( hasPlayed ) )
		{
			hasPlayed = "1";
			PlayerPrefs.SetString( PREFS_KEY_HAS_PLAYED, hasPlayed );
			PlayerPrefs.Save();
			
			return false;
		}
		else
		{
			return true;
		}
	}
	
	private void ShowTutorial()
	{
		Game.GameSettings settings = new Game.GameSettings();
		// The tutorial uses the starter faction in two skins and no powerups.
		settings.faction1 = new FactionSkinSelection("starter","starter_red" );
		settings.faction2 = new FactionSkinSelection("starter","starter_blue" );
		settings.powerup1 = null;
		settings.powerup2 = null;
		
		Game.BringUpGameForPlay( Game.GameType.Tutorial, settings );
	}
}
