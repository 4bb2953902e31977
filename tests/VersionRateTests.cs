/*
 * Checks the update and rate prompts by running a GameHarness against a local GameServerHost and
 * changing the shared options object between starts, so each later start sees a different server
 * version. The rate test sets RateAppHelper's game count and first-launch time directly, then
 * plays and quits a match to see whether the prompt appears.
 */
using System;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>The server's version against the build's, and the rate prompt after a match.</summary>
public class VersionRateTests
{
	const string Box = "MessageBox/DialogParent/";
	/// <summary>
	/// Log line expected when the player is sent to the store link.
	/// </summary>
	static readonly string Store = "Application.OpenURL: " + RateAppHelper.UpgradeAppLink;

	[Fact]
	public void ANewerServerVersionIsToldOncePerVersion()
	{
		GameServerOptions options = new GameServerOptions { Version = BuildInfo.BuildVersion };
		using (GameServerHost server = GameServerHost.Start(0, options))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start().Do("wait 1");
			Assert.DoesNotContain("MessageBox", game.Screen());

			// After Yes for "1.1.0", starting again with that same version shows no box, but
			// "1.1.10" prompts anew: the answer is remembered per version.
			options.Version = "1.1.0";
			game.Start().Do("wait 1");
			Assert.Contains(Box + "Title: UPDATE AVAILABLE", game.Screen());
			game.Do("click ButtonsYesNo/Yes");
			Assert.Contains(Store, game.Log);

			game.Start().Do("wait 1");
			Assert.DoesNotContain("MessageBox", game.Screen());
			options.Version = "1.1.10";
			game.Start().Do("wait 1");
			Assert.Contains(Box + "Title: UPDATE AVAILABLE", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void AForcedUpdateSendsThePlayerToTheStoreAndListsNoGames()
	{
		GameServerOptions options = new GameServerOptions { Version = BuildInfo.BuildVersion };
		using (GameServerHost server = GameServerHost.Start(0, options))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start().Start().Do("click Tabs/Profile", "type CreateAccount(Clone)/Email first@example.com", "click CreateAccount(Clone)/SignIn",
				"click ButtonsYesNo/Yes", "type LoginUsernamePanel/Nickname captain_1", "click LoginUsernamePanel/CreateAccount");
			// Gives the signed-in account a game, so the forced update can be seen to hide the
			// list.
			Server.Post("games/random", "{\"selectedFaction\":\"starter\",\"selectedSkin\":\"starter_red\",\"cost\":0}", null);
			game.Do("wait 1", "click Tabs/Games", "wait 1");
			Assert.Contains("GamesList/2_001_", game.Screen());

			options.Version = "1.1.0";
			options.ForceUpdate = true;
			game.Start().Do("wait 1");
			Assert.Contains(Box + "Title: UPDATE REQUIRED", game.Screen());
			game.Do("click ButtonsOk/Ok", "wait 1");
			Assert.Contains(Store, game.Log);
			Assert.DoesNotContain("GamesList/2_001_", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}

	/// <summary>
	/// Starts a single-player match, quits it at once, and returns the screen so the caller can
	/// look for the rate prompt.
	/// </summary>
	static string PlayAndQuit(GameHarness game)
	{
		game.Do("click GamesPanel/NewGame", "click NewGamePanel/SinglePlayer", "wait 1", "click FactionSelect/Confirm", "wait 1",
			"click PowerupSelect/Confirm", "wait 3", "click QuitButton", "wait 1");
		return game.Screen();
	}

	[Fact]
	public void TheRatePromptNeedsTwoGamesAndADaySinceTheFirstStartAndKeepsItsAnswer()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start().Start();
			// Two games but no day since the first start: no prompt.
			RateAppHelper.NumGamesPlayedThisVersion = 2;
			Assert.DoesNotContain("AHOY!", PlayAndQuit(game));

			// The first start a day and a half ago, under the key RateAppHelper.Init wrote.
			PlayerPrefs.SetString("version_first_launch_" + BuildInfo.BuildVersion, DateTime.Now.AddDays(-1.5).ToString());
			PlayerPrefs.Save();
			// A day has passed but only one game: still no prompt.
			RateAppHelper.NumGamesPlayedThisVersion = 1;
			Assert.DoesNotContain("AHOY!", PlayAndQuit(game));

			RateAppHelper.NumGamesPlayedThisVersion = 2;
			Assert.Contains(Box + "Title: AHOY!", PlayAndQuit(game));
			// No Thanks opens no store link, and the answer holds after a restart and another
			// match.
			game.Do("click ButtonsRate/NoThanks");
			Assert.DoesNotContain("Application.OpenURL", string.Join("\n", game.Log));

			game.Start();
			Assert.DoesNotContain("AHOY!", PlayAndQuit(game));
			Assert.Empty(game.Exceptions());
		}
	}
}
