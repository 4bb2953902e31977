/*
 * Each test starts a single-player match, makes human launches by drag through GameHarness.Launch
 * and waits out the play. It then checks the HUD text, the TurnManager and ScoreManager state, and
 * the coin count.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>A match against the computer on the real scenes, the human turns made by drags.</summary>
public class MatchTests
{
	/// <summary>
	/// The HUD line for player one's score; the "\n" in the assertions stops a 3 from matching 30.
	/// </summary>
	const string Score1 = "GameUI/HUD/Scoreboard/P1/Score: ";

	/// <summary>NEW GAME, vs computer, the first captain and ship, no power.</summary>
	static GameHarness StartMatch()
	{
		GameHarness game = new GameHarness();
		// Two starts are needed because the first one plays the tutorial; the clicks then take the
		// default choices.
		game.Start().Start().Do("click GamesPanel/NewGame", "click NewGamePanel/SinglePlayer", "click FactionSelect/Confirm", "click PowerupSelect/Confirm");
		return game;
	}

	[Fact]
	public void ALaunchIntoAScoreZoneScoresItsValue()
	{
		using (GameHarness game = StartMatch())
		{
			// A pull of 110 pixels is expected to land the boat in a zone worth 3.
			game.Launch(110);
			game.Do("wait 20");
			Assert.Contains(Score1 + "3\n", game.Screen());
			Assert.Equal(3, TurnManager.instance.scoreManager.GetScoreForPlayer(true));
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void ABoatDrivenOffTheWaterFallsScoresNothingAndIsCleared()
	{
		using (GameHarness game = StartMatch())
		{
			// The stronger pull of 160 pixels carries the boat past the water, where it drops
			// below y = 0.
			game.Launch(160);
			GameObject boat = TurnManager.instance.lastSpawnedBoat;
			game.Do("wait 6");
			Assert.Contains(Score1 + "0\n", game.Screen());
			Assert.True(boat.transform.position.y < 0f);
			game.Do("wait 30");
			Assert.False(boat.activeInHierarchy);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void AMatchRunsToGameOverAndCreditsTheCoins()
	{
		using (GameHarness game = StartMatch())
		{
			// Launch returns false once the game-over result shows, so this loop plays every human
			// turn.
			while (game.Launch(118)) { }
			ScoreManager scores = TurnManager.instance.scoreManager;
			Assert.True(scores.ShouldEndGame);
			Assert.Contains("GameUI/GameOver/Result: " + (scores.WinnerIndex == 0 ? "YOU WIN!" : "YOU LOST..."), game.Screen());

			game.Do("wait 5", "click ContentOnline/SinglePlayerMainMenuButton", "wait 2");
			// The coins must fall between 35 and 234, that is 25 + 40 + 9 + 5 * 32.
			Assert.InRange(Currency.Count, 25 + 10, 25 + 40 + 9 + 5 * 32);
			game.Do("click Tabs/Profile");
			Assert.Contains("ProfilePanel/Heading", game.Screen());
			// After visiting the profile, the in-memory count must equal the stored local count.
			Assert.Equal(Currency.Count, Currency.GetLocalCurrencyCount());
			Assert.Empty(game.Exceptions());
		}
	}
}
