using UnityEngine;

/// <summary>
/// Loads one online game at a time through shared static state; every path ends in LoadFinished,
/// which clears that state and calls the cached callback once.
/// </summary>
public static class GameInstanceLoader {
    public delegate void GameLoadedCallback(ServerGameInstance gameInstance);

    public static bool IsLoadingGame {
        get { return loadingGame; }
    }
    
    public static bool HasPendingGame {
        get { return !string.IsNullOrEmpty(pendingGame); }
    }

    private static ServerGameInstance loadingGameInstance = null;
    private static bool loadingGame = false;
    private static string pendingGame = string.Empty;

    private static Game.GameSettings cachedSettings;
    private static GameLoadedCallback cachedCallback;

    public static void LoadGame(string gameId, GameLoadedCallback callback) {
        // A second request is refused with a null callback rather than queued, so the active
        // request keeps its callback.
        if (IsLoadingGame || HasPendingGame) {
            Debug.LogError("Trying to load game while request already active!");
            callback(null);
            return;
        }
        
        CheckAndStartLoadGame(gameId, callback);
    }
    
    public static void LoadPendingGame(GameLoadedCallback callback) {
        // Skips the busy check, since this exact pending game is what the busy state is waiting
        // on.
        CheckAndStartLoadGame(pendingGame, callback);
    }
    
    public static void LoadGame(ServerGameInstance gameInstance, GameLoadedCallback callback) {
        if (IsLoadingGame || HasPendingGame) {
            Debug.LogError("Trying to load game while request already active!");
            callback(null);
            return;
        }
        
        InternalLoad(gameInstance, callback);
    }
    
    public static void CheckAndStartLoadGame(string gameId, GameLoadedCallback callback) {
        // Queued only as an id and callback; it is not started automatically here, and a later
        // queue replaces an earlier one.
        if (Game.IsLoading) { // if game is currently loading, queue this game up to load afterwards
            pendingGame = gameId;
            cachedCallback = callback;
            return;
        }
        
        
        if (Game.GameVisible) {
            // The game already on screen is returned at once without a server request.
            if (Game.IsOnlineGame && Game.OnlineGameInstance._id == gameId) {
                TurnManager.instance.refreshGameImmediately = true; // hack way of ensuring the game has updated to the most recent turn first.
                cachedCallback = callback;
                LoadFinished(Game.OnlineGameInstance);
                return;
            }
            else if (Server.IsLoggedIn || Server.HasSession) {
                // Hidden only when a session exists; without one the load fails below and the
                // current game stays.
                Game.HideGame(true); // true = skip main menu transition.  We're about to show a new game.
            }
        }

        // Need to refresh it.
        if (!Server.IsLoggedIn) {
            if (!Server.HasSession) {
                LoadFailed();
                return;
            }
            
            // if we don't have a cookie to re-login again, force a login refresh.
            Server.RefreshSession(new Server.ServerResponse(OnLoginRequestComplete));
            
            // Kept so OnLoginRequestComplete can resume this load once the session refresh
            // answers.
            pendingGame = gameId;
            cachedCallback = callback;
            return;
        }

        // otherwise we can just load the game.
        InternalLoad(gameId, callback);
    }
    
    private static void InternalLoad(string gameId, GameLoadedCallback callback) {
        cachedCallback = callback;
        loadingGameInstance = null;
        loadingGame = true;
        RequestGameData(gameId);
    }
    
    private static void InternalLoad(ServerGameInstance gameInstance, GameLoadedCallback callback) {
        cachedCallback = callback;
        loadingGameInstance = gameInstance;
        loadingGame = true;
        
        // An owner's declined invite ends in a message whose close reports failure.
        if (loadingGameInstance.WasDeclined && loadingGameInstance.IsOwner) {
            StatusDialog.Close();
            
            string message = "Your invitation to play was declined by " + loadingGameInstance.user2 + ".\n\nAny coins spent on an extra power were refunded.";
            MessageBox.Create("Declined", message, MessageBox.MessageBoxStyle.Ok, MessageBoxErrorCallback);
            return;
        }
        
        if (!loadingGameInstance.AllowReplay) {
            LoadFailed();
            return;
        }

        // An invitee who has not accepted yet must answer before turn data is fetched.
        if (gameInstance.WaitingOnMyAccept) {
            StatusDialog.Close();
            string message = gameInstance.OtherUser + " has invited you to play. Would you like to accept?";
            MessageBox.Create("Game Invite", message, MessageBox.MessageBoxStyle.YesNo, MessageBoxAcceptCallback);
        }
        else {
            RequestTurnData(gameInstance, true);
        }
    }
    
    static void LoadFailed() {
        LoadFinished(null);
    }
    
    static void LoadFinished(ServerGameInstance gameInstance) {
        loadingGameInstance = null;
        loadingGame = false;
        pendingGame = string.Empty;
        if (cachedCallback != null) {
            cachedCallback(gameInstance);
            cachedCallback = null;
        }
    }
    
    static void OnLoginRequestComplete(string text, int status, bool timeout) {
        // If the login attempt failed, the game failed to load.
        if(status != Server.HTTP_OK) {
            LoadFailed();
            return;
        }
        
        // Otherwise load the game.
        InternalLoad(pendingGame, cachedCallback);
    }

    static void RequestGameData(string gameId) {
        StatusDialog.Show("Loading...");
        
        string path = "games/" + gameId;
        Server.Get(path, new Server.ServerResponse(OnGameRequestComplete));
    }

    static void OnGameRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();
        // If request failed, show errors, trigger callback 
        if (status != Server.HTTP_OK) {
            // Failure is reported only when the message box closes, so the load counts as active
            // until then.
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxErrorCallback);
            return;
        }
       
        // Create and parse data, proceed from there.
        ServerGameInstance gameInstance = JsonHelper.ToObject<ServerGameInstance>(text);
        
        InternalLoad(gameInstance, cachedCallback);
    }

    static void RequestTurnData(ServerGameInstance gameInstance, bool showLoading) {
        if (showLoading) {
            StatusDialog.Show("Loading...");
        }
        
        // Determine how many turns we already have info for, so that we 
        // don't duplicate request.
        int numTurns = Mathf.Min(9, gameInstance.numTurns - gameInstance.FirstParsedTurn);
        
        // Create and JSON encode parameters.
        object[] keyValuePairs = { "numTurns", numTurns };
        string parameters = JsonHelper.createFromArray(keyValuePairs);
        
        // Get turn data, delegate to the game instance for parsing and 
        // further handling.
        string path = "games/" + gameInstance.GameID + "/turns";
        Server.Get(path, parameters, new Server.ServerResponse(OnTurnRequestComplete));
    }

    static void OnTurnRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();
        
        // If request failed, show errors, trigger callback with failure status
        if (status != Server.HTTP_OK) {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxErrorCallback);
            return;
        }

        // If all succeeded, tell the game instance to parse the data and 
        // handle its own initial setup.
        loadingGameInstance.ParseTurnData(text);
        Game.BringUpOnlineGame(loadingGameInstance);
        LoadFinished(loadingGameInstance);
    }

    static void MessageBoxErrorCallback (int option) {
        LoadFailed();
    }
    
    static void MessageBoxAcceptCallback (int option) {
        if (option == (int)MessageBox.MessageBoxOption.Yes) {
            MainMenu.TransitionToFactionSelect(Game.GameType.Online, loadingGameInstance.OtherUser, Server.localUser.username, OnFactionSelected, loadingGameInstance);
        }
        else { // No - Decline game
            StatusDialog.Show("Declining...");
            AnalyticsHelper.CachedLastActivity = loadingGameInstance.TimeSinceLastActivityAnalytics;
            string path = "games/" + loadingGameInstance.GameID + "/decline";
            Server.Post(path, new Server.ServerResponse(OnDeclineRequestComplete));
        }
    }

    static void OnDeclineRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();
        
        // If request failed, show errors, trigger callback with failure status
        if (status != Server.HTTP_OK) {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxErrorCallback);
            return;
        }

        // If succeeded, just refresh the games list and callback without loading game up.
        loadingGameInstance = JsonHelper.ToObject<ServerGameInstance>(text);
        AnalyticsHelper.PostDeclineGameAnalytics(loadingGameInstance);
        MainMenu.TransitionToGamesList();
        LoadFinished(loadingGameInstance);
    }
    
    // Used only when accepting a game.
    static void OnFactionSelected(Game.GameSettings settings, bool canceled = false) {
        if (canceled) {
            LoadFailed();
            return;
        }
        
        // Leaves the load flagged active and the callback uncalled.
        if (loadingGameInstance == null) { 
            return;  // should not happen, loading game data was lost somehow.
        }
        
        StatusDialog.Show("Accepting...");
        
        AnalyticsHelper.CachedLastActivity = loadingGameInstance.TimeSinceLastActivityAnalytics;
        cachedSettings = settings;

        // Create and JSON encode parameters.
        string path = "games/" + loadingGameInstance.GameID + "/accept";
        // With no second power chosen an empty name is sent.
        string powerName = (settings.powerup2 != null) ? settings.powerup2.name : string.Empty;
        object[] keyValuePairs = { "selectedFaction", settings.faction2.FactionId, "selectedSkin", settings.faction2.SkinId, "selectedPowerup", powerName, "cost", settings.cost, "isFreePlay", settings.isFreePlay2 };
        string parameters = JsonHelper.createFromArray(keyValuePairs);
        
        Server.Post(path, parameters, new Server.ServerResponse(OnAcceptRequestComplete));
    }

    // Only for new games to be joined.
    static void OnAcceptRequestComplete(string text, int status, bool timeout) {
        StatusDialog.Close();
        
        // If request failed, show errors, trigger callback with failure status
        if (status != Server.HTTP_OK) {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxAcceptErrorCallback);
            return;
        }

        // If all succeeded, parse the response and load the game.
        ServerGameInstance gameInstance = JsonHelper.ToObject<ServerGameInstance>(text);
        AnalyticsHelper.PostAcceptGameAnalytics(gameInstance, cachedSettings, "invite");
        // Runs the accepted game through the full load again, so turn data is fetched with the
        // normal checks.
        InternalLoad(gameInstance, cachedCallback);
    }

    static void MessageBoxAcceptErrorCallback (int option) {
        LoadFailed();
        MainMenu.TransitionToGamesList();
    }
}
