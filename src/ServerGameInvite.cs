/*
 * Creates an online game against an invited user. The invite name is stored and faction select is
 * shown, and on confirmation the settings are posted to the server as JSON. A successful response
 * is parsed into a game, which is opened and made the active game in the games list. Any failed
 * status shows an error whose dismissal returns to the games list.
 */
using UnityEngine;

public static class ServerGameInvite
{
	private static string inviteUsername;

	public static void StartGameWithInvite(string inviteUser)
	{
		inviteUsername = inviteUser;
		
		MainMenu.TransitionToFactionSelect(Game.GameType.Online, Server.localUser.username, inviteUser, OnFactionSelected);
	}

	private static Game.GameSettings cachedSettings;
	
	public static void OnFactionSelected(Game.GameSettings settings, bool canceled)
	{
		// A canceled faction select ends the flow without showing the status dialog or posting
		// anything.
		if (canceled) { return; }
	
		StatusDialog.Show("Creating\nGame...");
	
		cachedSettings = settings;

		// game creation code
		ServerGameInstance newGame = ServerGameInstance.CreateInstanceForInvite(inviteUsername, settings);

		object[] gameData = new object[]
		{
			"game", newGame,
			"cost", settings.cost,
			"isFreePlay", settings.isFreePlay1,
		};

		string data = JsonHelper.createFromArray(gameData);
		
		Server.Post("games/create", data, OnCreateRequestComplete);
	}

	private static void OnCreateRequestComplete(string text, int status, bool timeout)
	{
		StatusDialog.Close();

		if (status != Server.HTTP_OK)
		{
			// A 400 status puts a failure line in front of the server's text; other errors show
			// the text alone.
			if (status == 400)
			{
				text = "Failed to create game.\n\n" + text;
			}
			MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxCreateFailCallback);
		}
		else
		{
			ServerGameInstance game = JsonHelper.ToObject<ServerGameInstance>(text);
			Game.BringUpOnlineGame(game);
			AnalyticsHelper.PostCreateGameAnalytics(Game.GameType.Online, Game.CurrentSettings, "username");
			
			MainMenu.OnlineGamesList.UpdateActiveGame(game);
			MainMenu.TransitionToGamesList();
		}
	}

	private static void MessageBoxCreateFailCallback(int option)
	{
		MainMenu.TransitionToGamesList();
	}
}
