using UnityEngine;

public class ServerRequestCreateGameRandom : ServerRequestOnPress
{
    /// <summary>
    /// Static because the static response callback needs the settings chosen before the post. A
    /// second request sent before the first returns overwrites them.
    /// </summary>
    private static Game.GameSettings cachedSettings;

	public ServerRequestCreateGameRandom() {}

    protected override void PerformRequest()
    {
        MainMenu.TransitionToFactionSelect(Game.GameType.Online, Server.localUser.username, "Random", OnFactionSelected, null);
    }

    public static void OnFactionSelected(Game.GameSettings settings, bool canceled)
    {
        if (canceled)
            return;

        StatusDialog.Show("Finding\nOpponent...");

        cachedSettings = settings;

        // Powerup1 is optional. An empty name is sent when none was picked.
        string powerupName = settings.powerup1 != null ? settings.powerup1.name : string.Empty;
        // Keys and values alternate for JsonHelper.createFromArray, so keep them paired, e.g.
        // "cost", settings.cost.
        object[] keyValuePairs = { "selectedFaction", settings.faction1.FactionId, "selectedSkin", settings.faction1.SkinId, "selectedPowerup", powerupName, "cost", settings.cost, "isFreePlay", settings.isFreePlay1 };
        string json = JsonHelper.createFromArray(keyValuePairs);
        Server.Post("games/random", json, OnRequestComplete);
    }

    private static void OnRequestComplete(string text, int status, bool timeout) 
    {
        StatusDialog.Close();

        // Any status other than 200 shows the server text. Closing the box returns to the games
        // list.
        if (status != Server.HTTP_OK)
        {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxCreateFailCallback);
            return;
        }

        ServerGameInstance newGameInstance = JsonHelper.ToObject<ServerGameInstance>(text);
        GameInstanceLoader.LoadGame(newGameInstance, OnGameLoadComplete);

        // The owner is logged as creating the game. Anyone else is logged as accepting it.
        if (newGameInstance.IsOwner)
        {
            AnalyticsHelper.PostCreateGameAnalytics(Game.GameType.Online, cachedSettings, "random");
        }
        else
        {
            // it doesn't make sense that BE would cache this for us.  Cache it here so that
            // we can post the analytics once we're in the game.  Doing it this way because
            // we know that once they're in the game they will be sending analytics for
            // turn start, and we want to time how long one took if they are accepting
            // a game from the mailbox
            AnalyticsHelper.CachedLastActivity = newGameInstance.TimeSinceLastActivityAnalytics;
            AnalyticsHelper.PostAcceptGameAnalytics(newGameInstance, cachedSettings, "random");
        }

        MainMenu.TransitionToGamesList();
    }

    private static void OnGameLoadComplete(ServerGameInstance loadedGameInstance)
    {
    }

        private static void MessageBoxCreateFailCallback(int option)
        {
            MainMenu.TransitionToGamesList();
        }
    }
