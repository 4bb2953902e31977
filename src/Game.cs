/*
 * Keeps one lazily created Game component that holds the current match type and settings, and
 * moves the game scene in and out behind a loading screen. Static members route through the
 * instance property, which builds a new GameObject with this component whenever none exists.
 * LoadGameLevel loads the game level additively and then any levels requested while it was
 * loading. Cameras register themselves and are switched on or off together to show or hide the
 * game. Bringing a game up stores the settings, preloads both factions' boats, shows the cameras
 * and posts OnStartGame after the loading screen fades; hiding posts OnReturnMainMenu and clears
 * the boat pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
	#region Types
	
	public enum GameType
	{
		SinglePlayer,
		TwoPlayer,
		Online,
		Demo,
		Tutorial,
	}
	
	/// <summary>
	/// A struct, so every read of CurrentSettings hands out a copy; edits must go through
	/// assignment of a whole value.
	/// </summary>
	public struct GameSettings
	{
		public FactionSkinSelection faction1;
		public FactionSkinSelection faction2;
		public PowerupDefinition powerup1;
		public PowerupDefinition powerup2;
		public bool isFreePlay1;
		public bool isFreePlay2;
		public int cost;
	};
	
	#endregion
	
	#region Game Management (singleton, load/unload)
	
	/// <summary>
	/// Scene name loaded additively by InternalLoadGameLevel.
	/// </summary>
	public static string GameLevel = "testMap";
	private static Game Instance = null;
	
	/// <summary>
	/// Unity's null comparison treats a destroyed component as null, so a fresh "Game" object is
	/// created again in that case.
	/// </summary>
	private static Game instance
	{
		get
		{
			if( Instance == null )
			{
				GameObject GameObj = new GameObject("Game");
				Instance = GameObj.AddComponent<Game>();
			}
			return Instance;
		}
	}
	
	private GameType currentGameType = GameType.TwoPlayer;
	private ServerGameInstance onlineGameInstance;
	private GameSettings currentGameSettings;
	
	/// <summary>
	/// Every registered camera is activated or deactivated together to show or hide the game.
	/// </summary>
	private List<GameObject> gameCameras = new List<GameObject>();
	
	private bool gameVisible = false;
	public static bool GameVisible { get { return instance.gameVisible; } }
	
	private bool gamePaused = false;
	public static bool Paused { get { return instance.gamePaused; } set { instance.gamePaused = value; } }
	
	private bool gameLevelLoaded = false;
	private bool loadingGameLevel = false;
	public static bool IsLoading { get { return instance.loadingGameLevel; } set { instance.loadingGameLevel = value; } }
	
	private FollowCamera mainGameCamera = null;
	
	//these are cached so they can be unloaded afterward
	private List<string> pendingLevels = new List<string>();
	
	public static FactionSkinSelection Faction1 { get { return instance.currentGameSettings.faction1; } }
	public static FactionSkinSelection Faction2 { get { return instance.currentGameSettings.faction2; } }
	public static PowerupDefinition Powerup1 { get { return instance.currentGameSettings.powerup1; } } 
	public static PowerupDefinition Powerup2 { get { return instance.currentGameSettings.powerup2; } } 
	
	public static GameType CurrentGameType { get { return instance.currentGameType; } }
	
	public static bool IsSinglePlayerGame { get { return instance.currentGameType == GameType.SinglePlayer; } }
	public static bool IsDemoGame { get { return instance.currentGameType == GameType.Demo; } }
	public static bool IsOnlineGame { get { return instance.currentGameType == GameType.Online; } }
	public static bool IsTutorial { get { return instance.currentGameType == GameType.Tutorial; } }
	
	public static ServerGameInstance OnlineGameInstance 
	{ 
		get { return instance.onlineGameInstance; } 
		// Copies factions and powerups from the server record into the current settings; the
		// free-play flags and cost keep their previous values.
		set 
		{	
			ServerGameInstance newInstance = value;
			instance.onlineGameInstance = newInstance;

			FactionSkinSelection faction1 = new FactionSkinSelection(newInstance.faction1, newInstance.skin1);
			FactionSkinSelection faction2 = new FactionSkinSelection(newInstance.faction2, newInstance.skin2);
			
			instance.currentGameSettings.faction1 = faction1;
			instance.currentGameSettings.faction2 = faction2;
			instance.currentGameSettings.powerup1 = PowerupsList.GetPowerupByName(newInstance.powerup1);
			instance.currentGameSettings.powerup2 = PowerupsList.GetPowerupByName(newInstance.powerup2);
		} 
	}
	
	public static GameSettings CurrentSettings { get { return instance.currentGameSettings; } }
	public static string PlayerName1 { get { return IsOnlineGame ? OnlineGameInstance.user1 : "Player 1"; } }
	/// <summary>
	/// Online games take both names from the server record; otherwise the second player is labelled
	/// "Computer" in single player and "Player 2" elsewhere.
	/// </summary>
	public static string PlayerName2 { get { return IsOnlineGame ? OnlineGameInstance.user2 : (instance.currentGameType == GameType.SinglePlayer ? "Computer" : "Player 2"); } }
	
	public static FollowCamera MainGameCamera { get { return instance.mainGameCamera; } }
	
	public static void BringUpOnlineGame( ServerGameInstance game )
	{
		// The setter fills currentGameSettings first, so the settings passed on already hold the
		// online factions.
		OnlineGameInstance = game;
		BringUpGameForPlay( GameType.Online, instance.currentGameSettings );
	}
	
	public static void BringUpGameForPlay( GameType type, GameSettings settings )
	{
		// The coroutine runs on the singleton, so it keeps going whatever happens to the caller.
		instance.StartCoroutine( instance.InternalBringUpGameForPlay(type,settings ) );
	}
	
	private IEnumerator InternalBringUpGameForPlay( GameType type, GameSettings settings )
	{
		// hide StatusDialog if it is open
		if( type != GameType.Online )
			StatusDialog.Close();
		
		// Tutorials skip the loading screen and its 0.25 s wait and swap the menus straight away;
		// online games also keep the status dialog open.
		bool isTutorial = (type == GameType.Tutorial);
		if(!isTutorial)
		{
			LoadingScreen.Show(true);
			yield	return	new WaitForSeconds(0.25f);
		}
		
		MainMenu.TransitionToGamesList();
		MainMenu.Hide();
		
		currentGameType = type;
		currentGameSettings = settings;
		
		// Must follow the settings assignment because the preload reads currentGameSettings.
		AddTeamsToObjectPool();
		
		InternalShowGame(true);
		yield return null;
	}

	private void AddTeamsToObjectPool()
	{
		// Faction 1 is preloaded as index 0 and faction 2 as index 1.
		TurnManager.instance.boatManager.PreloadBoatsForFaction(currentGameSettings.faction1,0);
		TurnManager.instance.boatManager.PreloadBoatsForFaction(currentGameSettings.faction2,1);
	}
	
	private void CleanupTeamsInObjectPool()
	{
		TurnManager.instance.boatManager.CleanupObjectPool();
		// Runs after the pool is cleared so the freed boat assets no longer count as used.
		Resources.UnloadUnusedAssets();
	}
	
	public static void HideGame(bool isImportant = false)
	{
		// Important hides skip the rate-app prompt check, which otherwise runs 0.25 s later.
		if( !isImportant )
			instance.StartCoroutine( instance.CheckShowRatePrompt() );
		
		instance.StartCoroutine( instance.InternalHideGame() );
	}
	
	private IEnumerator CheckShowRatePrompt()
	{
		yield return new WaitForSeconds(0.25f);
		RateAppHelper.CheckShowPrompt();
	}
	
	private IEnumerator InternalHideGame()
	{
		LoadingScreen.Show(true);
		
		yield	return	new WaitForSeconds(0.25f);
		
		InternalShowGame(false);
		MainMenu.Show();
	}
	
	/// <summary>
	/// Preloading only switches the cameras, skipping the loading-screen fade and the start or
	/// return notifications.
	/// </summary>
	private void InternalShowGame( bool show, bool isPreLoading=false )
	{
		foreach( GameObject camera in gameCameras )
		{
			camera.SetActive( show );
		}
		
		gameVisible = show;
		
		if( !isPreLoading )
			StartCoroutine( WaitThenFadeLoadingScreen(show) );
	}
	
	private IEnumerator WaitThenFadeLoadingScreen(bool show)
	{
		if( !show )
		{
			// Listeners reset before the boat pool is cleared.
			NotificationCenter.PostNotification( new Notification( NotificationType.OnReturnMainMenu ) );
			CleanupTeamsInObjectPool();
		}
		
		// The tutorial path never showed the loading screen, so it posts OnStartGame at once;
		// other paths wait 0.5 s, fade, then wait 0.25 s.
		bool goingToTutorial = show && CurrentGameType == GameType.Tutorial;
		if( !goingToTutorial )
		{
			yield return new WaitForSeconds(0.5f);
			
			LoadingScreen.Show(false);
			
			yield	return	new WaitForSeconds(0.25f);
		}
		
		if( show )
		{
			NotificationCenter.PostNotification( new Notification( NotificationType.OnStartGame ) );
		}
	}
	
	public static void RegisterGameCamera( GameObject camera )
	{
		instance.InternalRegisterGameCamera( camera );
	}
	
	public void InternalRegisterGameCamera( GameObject camera )
	{
		gameCameras.Add( camera );
		
		// start invisible so we can fade in later
		camera.SetActive( gameVisible );
		
		// The last registered camera with a FollowCamera becomes the main game camera.
		FollowCamera followCam = camera.GetComponent<FollowCamera>();
		if( followCam )
		{
			mainGameCamera = followCam;
		}
	}
	
	/// <summary>
	/// Returns the Coroutine so a caller can yield until the level and queued levels finish.
	/// </summary>
	public static Coroutine LoadGameLevel(bool hideGame)
	{
		return instance.StartCoroutine( instance.InternalLoadGameLevel(hideGame) );
	}
	
	private IEnumerator InternalLoadGameLevel(bool hideGame)
	{
		gameLevelLoaded = false;
		// While this is true, LoadLevel queues levels instead of loading them.
		loadingGameLevel = true;
		
		AsyncOperation asyncLoad = Application.LoadLevelAdditiveAsync(GameLevel);
		while( !asyncLoad.isDone ) 
		{
			yield return null;
		}
		
		// Two zero-length waits give the freshly loaded level extra frames before the queued
		// levels load.
		yield return new WaitForSeconds(0.0f);
		yield return new WaitForSeconds(0.0f);
		
		foreach( string level in pendingLevels )
		{
			asyncLoad = Application.LoadLevelAdditiveAsync(level);
			
			while( !asyncLoad.isDone ) 
			{
				yield return null;
			}
		}
		
		pendingLevels.Clear();
		
		// Cameras are set directly, with no fade or notification, since this runs under the
		// startup loading screen.
		InternalShowGame( !hideGame, true );
		
		loadingGameLevel = false;
		gameLevelLoaded = true;
	}
	
	public static void LoadLevel( string level )
	{
		instance.InternalLoadLevel(level);
	}
	
	/// <summary>
	/// Levels requested mid-load are queued for InternalLoadGameLevel; otherwise they load at once.
	/// </summary>
	private void InternalLoadLevel( string level )
	{
		if( loadingGameLevel )
			pendingLevels.Add(level);
		else
			Application.LoadLevelAdditive(level);
	}
	
	// for testing in editor when game bundle scene isn't loaded 
	public static void CheckLevelLoadedDirectly()
	{
		instance.InternalCheckLevelLoadedDirectly();
	}
	
	/// <summary>
	/// Only when no game-level load is running: fills default settings, preloads boats and posts
	/// OnStartGame without the loading screen.
	/// </summary>
	private void InternalCheckLevelLoadedDirectly()
	{
		if( !loadingGameLevel )
		{
			UseDefaultFactions();
			AddTeamsToObjectPool();
			
			Notification note = new Notification(NotificationType.OnStartGame);
			NotificationCenter.PostNotification(note);
		}
	}
	
	private void UseDefaultFactions()
	{
		currentGameSettings.faction1 = new FactionSkinSelection(5,0);
		currentGameSettings.faction2 = new FactionSkinSelection(3,1);
		
		currentGameSettings.powerup1 = PowerupsList.GetPowerupByName("anchor_silver");
		currentGameSettings.powerup2 = PowerupsList.GetPowerupByName("queens_breath");
	}
	
	#endregion Game Management
}
