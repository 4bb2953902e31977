/*
 * Builds named analytics events as string-keyed property dictionaries and hands each one to
 * PostEvent, which forwards it to UnityAnalytics.CustomEvent. SessionStart starts the SDK and has
 * to run before events are posted. Match events read state from Game, TurnManager's ScoreManager
 * and a ServerGameInstance, and pick player 1 or player 2 fields by the owner flag or by the
 * winner. CachedLastActivity is shared state that several events copy into their last_activity
 * property; nothing in this class assigns it.
 */
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;
using UnityEngine;


public static class AnalyticsHelper
{

	/// <summary>
	/// Keeps its default of 0 unless other code sets it; team_select sends 0 in its place for
	/// created games.
	/// </summary>
	public static int CachedLastActivity;


	/// <summary>
	/// A resumed session skips the SDK start, so StartUnityAnalytics runs only when isResume is
	/// false.
	/// </summary>
	public static void SessionStart(bool isResume, bool isFirstRun)
	{
		if (!isResume)
		{
			StartUnityAnalytics();
		}
	}


	private static void StartUnityAnalytics()
	{
		UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");
	}


	public static void SessionStop()
	{
	}


	public static void FlushQueue()
	{

	}


	/// <summary>
	/// Reads the push flag at call time, so the answer depends on when this is called.
	/// </summary>
	public static string GetLaunchMethod()
	{
		return PushNotificationManager.HasRemoteNotify ? "notification" : "direct";
	}


	/// <summary>
	/// Every event here passes through this method: the collection becomes the custom event name
	/// and the dictionary its parameters.
	/// </summary>
	public static void PostEvent(string collection, Dictionary<string, object> eventProperties)
	{
		UnityAnalytics.CustomEvent(collection, eventProperties);
	}



	/// <summary>
	/// Shared by create and accept, and emits one team_select event per player choice. A null
	/// powerup is sent as "none". Created games send last_activity 0, and accepted games send
	/// CachedLastActivity. Dictionary.Add throws on a repeated key, so each key may appear only
	/// once.
	/// </summary>
	private static void PostTeamSelectAnalytics(Game.GameType type, FactionSkinSelection factionSkin, PowerupDefinition powerup, int cost, bool isFreePlay, string createSource, bool isCreate)
	{
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("game_type", type.ToString());
		eventProperties.Add("faction", factionSkin.faction.serializedName);
		eventProperties.Add("skin", factionSkin.skin.serializedName);
		eventProperties.Add("powerup", powerup != null ? powerup.name : "none");
		eventProperties.Add("cost", cost);
		eventProperties.Add("is_free_play", isFreePlay);
		eventProperties.Add("is_create_game", isCreate);
		eventProperties.Add("source", createSource);
		eventProperties.Add("last_activity", isCreate ? 0 : CachedLastActivity);
		PostEvent("team_select", eventProperties);
	}


	public static void PostPurchaseTreasureAnalytics(string productIdentifier, bool consumable, string page, int analyticsCost)
	{
		// Sends the purchase as a transaction with analyticsCost as the amount, always in USD; no
		// custom event is built.
		UnityAnalytics.Transaction(productIdentifier, analyticsCost, "USD", null, null);
	}
	

	public static void PostCreateGameAnalytics(Game.GameType type, Game.GameSettings settings, string createSource)
	{
		// Player 1.
		PostTeamSelectAnalytics(type, settings.faction1, settings.powerup1, settings.cost, settings.isFreePlay1, createSource, true);

		// Player 2 (in local 2 player games only).
		if (type == Game.GameType.TwoPlayer)
		{
			// Player 2 is reported with cost 0, so the game's cost is counted once, under player
			// 1.
			PostTeamSelectAnalytics(type, settings.faction2, settings.powerup2, 0, settings.isFreePlay2, createSource, true);
		}
	}


	public static void PostAcceptGameAnalytics(ServerGameInstance game, Game.GameSettings settings, string source)
	{
		// The accepting player is described by the game's second-player fields, and the game type
		// is fixed to Online.
		FactionSkinSelection factionSkin = new FactionSkinSelection(game.faction2, game.skin2);
		PowerupDefinition powerup = PowerupsList.GetPowerupByName(game.powerup2);
		PostTeamSelectAnalytics(Game.GameType.Online, factionSkin, powerup, game.cost2, settings.isFreePlay2, source, false);
	}


	public static void PostDeclineGameAnalytics(ServerGameInstance game)
	{
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("last_activity", CachedLastActivity);
		PostEvent("game_decline", eventProperties);
	}


	public static void PostResignGameAnalytics(ServerGameInstance game)
	{
		ScoreManager sm = TurnManager.instance.scoreManager;
		// IsOwner picks player 1's score difference, cost and earned coins, and otherwise player
		// 2's. Currency.Count adds the local balance at the moment of resigning.
		int playerScoreDiff = game.IsOwner ? sm.P1ScoreDiff : sm.P2ScoreDiff;
		int playerGameCost  = game.IsOwner ? game.cost1 : game.cost2;
		int playerEarnedCoins = game.IsOwner ? game.earnedCoins1 : game.earnedCoins2;

		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("score_difference", playerScoreDiff);
		eventProperties.Add("resigner_game_cost", playerGameCost);
		eventProperties.Add("resigner_coins_earned", playerEarnedCoins);
		eventProperties.Add("resigner_currency", Currency.Count);

		eventProperties.Add("num_turns", game.numTurns);
		eventProperties.Add("last_activity", CachedLastActivity);
		PostEvent("game_resign", eventProperties);	
	}


	/// <summary>
	/// Describes the match from the winner's side, then posts coins_gained for online games only.
	/// Online games take the winner from the server instance and other games from the ScoreManager;
	/// in both, index 0 means player 1.
	/// </summary>
	public static void PostFinishGameAnalytics()
	{
		ScoreManager sm = TurnManager.instance.scoreManager;
		
		// Calculate faction/powerup for match winner and loser.
		bool p1Win = Game.IsOnlineGame ? Game.OnlineGameInstance.winner == 0 : sm.WinnerIndex == 0;
		// Example: if player 2 wins, p1Win is false, so score_difference is P2ScoreDiff,
		// winning_score is player 2's score and losing_score is player 1's. The faction and
		// powerup names swap the same way.
		int  playerScoreDiff    = p1Win ? sm.P1ScoreDiff : sm.P2ScoreDiff;
		int  playerWinningScore = p1Win ? sm.GetScoreForPlayer(true) : sm.GetScoreForPlayer(false);
		int  playerLosingScore  = p1Win ? sm.GetScoreForPlayer(false) : sm.GetScoreForPlayer(true);
		
		string faction1Name = Game.Faction1.faction.serializedName;
		string faction2Name = Game.Faction2.faction.serializedName;
		string powerup1Name = Game.Powerup1 != null ? Game.Powerup1.name : "none";
		string powerup2Name = Game.Powerup2 != null ? Game.Powerup2.name : "none";
		
		string winFaction  = p1Win ? faction1Name : faction2Name;
		string loseFaction = p1Win ? faction2Name : faction1Name;
		string winPowerup  = p1Win ? powerup1Name : powerup2Name;
		string losePowerup = p1Win ? powerup2Name : powerup1Name;
		
		// If this was a single player win.
		bool singlePlayerWin = Game.IsSinglePlayerGame && p1Win;

		// Post it.
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("game_type", Game.CurrentGameType.ToString());
		eventProperties.Add("score_difference", playerScoreDiff);
		eventProperties.Add("winning_score", playerWinningScore);
		eventProperties.Add("losing_score", playerLosingScore);
		eventProperties.Add("winning_faction", winFaction);
		eventProperties.Add("losing_faction", loseFaction);
		eventProperties.Add("winning_powerup", winPowerup);
		eventProperties.Add("losing_powerup", losePowerup);

		// The turn count comes from TurnManager.turnIndex here, while the resign event uses the
		// server's numTurns.
		eventProperties.Add("num_turns", TurnManager.instance.turnIndex);
		eventProperties.Add("last_activity", CachedLastActivity);
		eventProperties.Add("single_player_win", singlePlayerWin);
		PostEvent("game_finish", eventProperties);

		if (Game.IsOnlineGame)
		{
			PostAcquireCoinsAnalytics(Game.OnlineGameInstance);
		}
	}


	public static void PostAcquireCoinsAnalytics(ServerGameInstance game)
	{
		// Example: earned 40, completion 10 and match 25 give a total of 75 with bonus 25, so
		// completion coins show up only inside the total.
		int earned = game.IsOwner ? game.earnedCoins1 : game.earnedCoins2;
		int completion = game.IsOwner ? game.completionCoins1 : game.completionCoins2;
		int match = game.matchBonusCoins;
		int total = earned + completion + match;

		PostAcquireCoinsAnalytics(earned, match, total, false);
	}
	
		
	public static void PostAcquireCoinsAnalytics(int earned, int bonus, int total, bool singlePlayer)
	{
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("earned", earned);
		eventProperties.Add("bonus", bonus);
		eventProperties.Add("total", total);
		eventProperties.Add("single_player", singlePlayer);
		PostEvent("coins_gained", eventProperties);
	}
	
	
	public static void PostShareEvent(string platform)
	{
		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("social_platform", platform);
		PostEvent("social_share", eventProperties);
	}


	private static void PostDeviceInfo()
	{	
		// GetDeviceInfo caches its first result, so every post sends the same device values.
		DeviceInfo.DeviceInformation di = DeviceInfo.GetDeviceInfo();

		Dictionary<string, object> eventProperties = new Dictionary<string, object>();
		eventProperties.Add("device", di.device);
		eventProperties.Add("device_model", di.deviceModel);
		eventProperties.Add("platform", di.platform);
		eventProperties.Add("platform_version", di.platformVersion);
		eventProperties.Add("language", di.language);
		eventProperties.Add("processor_type", di.processorType);
		eventProperties.Add("processor_count", di.processorCount);
		eventProperties.Add("graphics_device", di.graphicsDevice);
		eventProperties.Add("graphics_version", di.graphicsDeviceVersion);
		eventProperties.Add("memory_graphics", di.graphicsMemorySize);
		eventProperties.Add("memory_system", di.systemMemorySize);
		eventProperties.Add("resolution_width", di.resWidth);
		eventProperties.Add("resolution_height", di.resHeight);
		eventProperties.Add("default_quality", PerformanceSettings.Quality.ToString());
		PostEvent("device_info", eventProperties);

		FlushQueue();
	}
}
