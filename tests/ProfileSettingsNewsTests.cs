/*
 * Covers the profile avatar, the settings rows and the news unread mark, restarting the game with
 * game.Start() to check what is read back. The avatar and news tests run against a local
 * GameServerHost, and the news test changes the server's list in place between starts.
 */
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;

/// <summary>The PROFILE tab's avatar, the SETTINGS page and the NEWS page with its unread mark.</summary>
public class ProfileSettingsNewsTests
{
	const string Settings = "SettingsPage/Table/";
	/// <summary>
	/// Child shown on the NEWS tab while an unread entry exists.
	/// </summary>
	const string Unread = "Tabs/News/Unread";

	/// <summary>
	/// Reads the music source of the MainMenu in the scene, so it can only be called while the main
	/// menu is loaded.
	/// </summary>
	static bool MusicPlaying() { return Object.FindObjectOfType<MainMenu>().MusicSource.isPlaying; }

	[Fact]
	public void ChosenAvatarShowsOnTheProfileAndStaysOnTheNextStart()
	{
		using (GameServerHost server = GameServerHost.Start(0))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start().Start();
			game.Do("click Tabs/Profile", "type CreateAccount(Clone)/Email kid@example.com", "click CreateAccount(Clone)/SignIn",
				"click ButtonsYesNo/Yes", "type LoginUsernamePanel/Nickname captain_kid", "click LoginUsernamePanel/CreateAccount");
			Assert.Contains("Header/PlayerName: captain_kid", game.Screen());
			// A newly created account starts with the sailor avatar.
			Assert.Contains("Header/Avatar: avatar_sailor", game.Screen());

			game.Do("click StatsPage(Clone)/ChangeAvatar");
			Assert.Contains("AvatarSelectDialog/Avatars/avatar_kraken/Icon: avatar_kraken", game.Screen());
			game.Do("click Avatars/avatar_pirate");
			string chosen = game.Screen();
			// Picking an avatar closes the dialog at once and updates the header.
			Assert.DoesNotContain("dialog AvatarSelect", chosen);
			Assert.Contains("Header/Avatar: avatar_pirate", chosen);

			game.Start().Do("click Tabs/Profile", "click StatsPage(Clone)/ChangeAvatar");
			string next = game.Screen();
			Assert.Contains("Header/Avatar: avatar_pirate", next);
			Assert.Contains("Header/PlayerName: captain_kid", next);
			// After a restart the reopened dialog highlights the chosen avatar and no longer the
			// default one.
			Assert.Contains("Avatars/avatar_pirate/Highlight", next);
			Assert.DoesNotContain("Avatars/avatar_sailor/Highlight", next);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void SettingsChangeIsStoredAndReadBackOnTheNextStart()
	{
		using (GameHarness game = new GameHarness())
		{
			game.Start().Start().Do("click Tabs/Settings");
			Assert.True(MusicPlaying());
			Assert.Equal(PerformanceSettings.QualityLevel.High, PerformanceSettings.Quality);
			// Row 02 Off stops the music and row 04 Off lowers quality from High to Medium.
			game.Do("click 02Setting(Clone)/Off", "click 04Setting(Clone)/Off");
			Assert.False(MusicPlaying());
			Assert.Equal(PerformanceSettings.QualityLevel.Medium, PerformanceSettings.Quality);

			game.Start().Do("click Tabs/Settings");
			string screen = game.Screen();
			Assert.Contains(Settings + "02Setting(Clone)/Off/Check", screen);
			Assert.Contains(Settings + "04Setting(Clone)/Off/Check", screen);
			// Row 01 was not touched and still reads On after the restart.
			Assert.Contains(Settings + "01Setting(Clone)/On/Check", screen);
			Assert.False(MusicPlaying());
			Assert.Equal(PerformanceSettings.QualityLevel.Medium, PerformanceSettings.Quality);

			game.Do("click 02Setting(Clone)/On");
			Assert.True(MusicPlaying());
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void UnreadMarkShowsWhileANewerEntryThanTheLastReadExists()
	{
		List<NewsItem> news = new List<NewsItem> {
			new NewsItem { Title = "First", Description = "Old news.", Timestamp = "2015-05-01T12:00:00Z" },
			new NewsItem { Title = "Second", Description = "New news.", Timestamp = "2015-06-01T12:00:00Z" },
		};
		// The server gets this same list, and the test relies on it reading the list again when it
		// adds an entry below.
		using (GameServerHost server = GameServerHost.Start(0, new GameServerOptions { News = news }))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			Assert.Contains(Unread, game.Start().Start().Screen());
			game.Do("click Tabs/News");
			string page = game.Screen();
			// The newest entry is listed first at index 00, with its timestamp shown as
			// month/day/year.
			Assert.Contains("00NewsItem(Clone)/TitleBar/Title: Second", page);
			Assert.Contains("00NewsItem(Clone)/Description: New news.", page);
			Assert.Contains("00NewsItem(Clone)/TimeStamp: 06/01/2015", page);
			Assert.Contains("01NewsItem(Clone)/TitleBar/Title: First", page);
			Assert.DoesNotContain(Unread, page);

			Assert.DoesNotContain(Unread, game.Start().Screen());
			news.Add(new NewsItem { Title = "Third", Description = "Newer news." });
			// An entry added with no Timestamp is enough to bring the unread mark back on the next
			// start.
			Assert.Contains(Unread, game.Start().Screen());
			Assert.Empty(game.Exceptions());
		}
	}
}
