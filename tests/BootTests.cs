/*
 * Boots the game twice on one fresh data folder with no server. The first start shows the tutorial
 * and the second shows the menu, whose Profile and Games tabs swap panels.
 */
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstRunBringsUpTheTutorialAndLaterRunsTheMenuWithItsTabs()
	{
		using (GameHarness game = new GameHarness())
		{
			string first = game.Start().Screen();
			Assert.Contains("GameUI/Tutorial/StartButton/Label: START", first);
			Assert.DoesNotContain("MMCamera/", first);

			string second = game.Start().Screen();
			Assert.DoesNotContain("GameUI/", second);
			// The label's line breaks appear as a backslash and n in the screen text, hence the
			// doubled backslash.
			Assert.Contains("GamesList/1b_EmptyGames: Your list of active online games appears here.\\n\\nTo play games online, sign in by clicking on the PROFILE tab below.", second);

			game.Do("click Tabs/Profile");
			string profile = game.Screen();
			Assert.Contains("ProfilePanel/Heading: PROFILE", profile);
			Assert.DoesNotContain("GamesPanel/", profile);

			game.Do("click Tabs/Games");
			Assert.Contains("GamesPanel/Heading: YOUR GAMES", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}
}
