using System.Collections.Generic;
using System.Globalization;
using Xunit;

/// <summary>Pass and play: two players on one device choose their sides in turn, then play by drags.</summary>
public class PassAndPlayTests
{
	static GameHarness NewGame()
	{
		GameHarness game = new GameHarness();
		game.Start().Start().Do("click GamesPanel/NewGame", "click NewGamePanel/TwoPlayer");
		return game;
	}

	[Fact]
	public void BothPlayersChooseInTurnAndBackingOutReturnsAStep()
	{
		using (GameHarness game = NewGame())
		{
			Assert.Contains("FactionSelect/PlayerName: Player1\n", game.Screen());
			game.Do("click FactionSelect/Confirm", "click Powers/queens_breath", "click PowerupSelect/Confirm");
			Assert.Contains("FactionSelect/PlayerName: Player2\n", game.Screen());

			// One press of the back key takes player 2 back to player 1's power, still chosen.
			game.Do("key Escape");
			string screen = game.Screen();
			Assert.Contains("PowerupSelect/PlayerName: Player1\n", screen);
			Assert.Contains("PowerupSelect/PowerName: Queen's Breath\n", screen);

			game.Do("click PowerupSelect/Confirm", "click FactionSelect/ShipsTab", "click Lists/Ships/skin_starter_blue", "click FactionSelect/Confirm");
			Assert.Contains("PowerupSelect/PlayerName: Player2\n", game.Screen());
			// Cancelling the power page returns player 2 to the captain page, their ship kept.
			game.Do("click PowerupSelect/Cancel", "click FactionSelect/ShipsTab");
			screen = game.Screen();
			Assert.Contains("FactionSelect/PlayerName: Player2\n", screen);
			Assert.Contains("Lists/Ships/skin_starter_blue/Marker", screen);

			game.Do("click FactionSelect/Confirm", "click Powers/anchor_silver", "click PowerupSelect/Confirm", "wait 2");
			Assert.Equal(Game.GameType.TwoPlayer, Game.CurrentGameType);
			screen = game.Screen();
			Assert.Contains("Scoreboard/P1/Icon: ship_starter_red\n", screen);
			Assert.Contains("Scoreboard/P2/Icon: ship_starter_blue\n", screen);
			Assert.Contains("Powerups/P1Power3/Icon: powerup_queens_breath\n", screen);
			Assert.Contains("Powerups/P2Power3/Icon: powerup_anchor_silver\n", screen);
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void TheMatchAlternatesHumanTurnsAndNamesTheWinnerWithoutCoins()
	{
		using (GameHarness game = NewGame())
		{
			game.Do("click FactionSelect/Confirm", "click PowerupSelect/Confirm", "click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			int coins = Currency.Count;
			List<string> turns = new List<string>();
			while (game.Launch(118, beforeDrag: () =>
			{
				Assert.False(TurnManager.instance.IsActivePlayerAI);
				turns.Add(TurnManager.instance.round + ":" + (TurnManager.instance.IsPlayer1Turn ? 1 : 2));
			})) { }
			// Turns alternate in a round; the next round starts with the player who went second.
			Assert.EndsWith(":1", turns[0]);
			for (int i = 1; i < turns.Count; i++)
			{
				string[] before = turns[i - 1].Split(':'), now = turns[i].Split(':');
				Assert.Equal(before[0] != now[0], before[1] == now[1]);
			}
			Assert.Equal(turns.FindAll(t => t.EndsWith("1")).Count, turns.FindAll(t => t.EndsWith("2")).Count);

			ScoreManager scores = TurnManager.instance.scoreManager;
			string screen = game.Screen();
			Assert.Contains("GameOver/Result: " + (scores.WinnerIndex == 0 ? "Player 1" : "Player 2") + " WINS!\n", screen);
			Assert.Contains("GameOver/Player1/Score: " + scores.GetScoreForPlayer(true) + "\n", screen);
			Assert.Contains("GameOver/Player2/Score: " + scores.GetScoreForPlayer(false) + "\n", screen);
			Assert.DoesNotContain("CoinItem", screen);

			// QUIT stays on the game over screen and leaves.
			game.Do("wait 5", "click GameUI/Quit/QuitButton", "wait 3");
			Assert.Contains("GamesPanel/Heading", game.Screen());
			Assert.Equal(coins, Currency.Count);
			Assert.Empty(game.Exceptions());
		}
	}
}
