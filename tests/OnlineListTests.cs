using System.Linq;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

/// <summary>The end of an online match and the games list, against the server stand-in.</summary>
public class OnlineListTests
{
	/// <summary>
	/// The request body for a random online match with the starter faction and skin.
	/// </summary>
	const string Random = "{\"selectedFaction\":\"starter\",\"selectedSkin\":\"starter_red\"}";

	/// <summary>A card's tab, opponent and overlays as the list shows them.</summary>
	static string Card(string screen, string card)
	{
		string path = "GamesList/" + card + "Game(Clone)/";
		// Only lines under the card's path that carry CardTab, PlayerName or an Overlay are kept,
		// and each is cut after its first ": ". For example, "…/CardTab: card_tab_your_turn" gives
		// card_tab_your_turn.
		return string.Join(" ", screen.Split('\n').Where(l => l.Contains(path) && (l.Contains("/CardTab: ") || l.Contains("/PlayerName: ") || l.Contains("/Overlay")))
			.Select(l => l.Substring(l.IndexOf(": ") + 2)));
	}

	[Fact]
	public void TheFinishingSidePostsTheWinnerTheOtherAcknowledgesAndAsksForARematch()
	{
		using (GameServerHost server = GameServerHost.Start(0))
		using (GameHarness aliceGame = new GameHarness(server.BaseUrl))
		using (GameHarness bobGame = new GameHarness(server.BaseUrl))
		{
			Rival alice = new Rival(server, "alice_a", true), bob = new Rival(server, "bobby_b", true);
			// Bob's random request is expected to pair with Alice's game, since his scripted turns
			// use its id.
			string id = (string)alice.Send("POST", "games/random", Random)["_id"];
			bob.Send("POST", "games/random", Random);
			// Two rounds less Alice's last launch, at 24 to 10: the round's end ends the game.
			for (int i = 0; i < 15; i++)
				(TurnManager.ShouldBePlayer1Turn(i) ? alice : bob).Turn(id, i, 24 * i / 14, 10 * i / 14);

			// The scripted scores grow by integer division; turn 7, for instance, posts 24*7/14 =
			// 12 to 10*7/14 = 5. Alice then opens the game to make the last launch.
			OnlineTests.SignIn(aliceGame, "alice_a").Do("click GamesList/2_001_ActiveGame(Clone)");
			OnlineTests.Play(aliceGame);
			OnlineTests.WaitFor(aliceGame, "GameOver/Result: YOU WIN!");
			// The output of the wait is joined to the screen so that the coin summary lines are
			// both searched.
			string end = aliceGame.Do("wait 5") + aliceGame.Screen();
			JsonNode game = bob.Send("GET", "games/" + id);
			// The game stays unacknowledged (0) until Bob has seen it; it reads 2 further down.
			Assert.Equal(0, (int)game["winner"]);
			Assert.Equal(0, (int)game["acknowledgedFinished"]);
			Assert.Contains("CoinItem2/Desc: Game Win\n", end);
			Assert.Contains("CoinItem3/Coins: 20\n", end);
			// Alice's server balance must match both the summary's last coin line and the menu
			// header.
			int coins = (int)bob.Send("GET", "users/username/alice_a")["currency"];
			Assert.Contains("CoinItem4/Coins: " + coins + "\n", end);
			Assert.Contains("Header/Coins: " + coins + "\n", aliceGame.Do("click ContentOnline/MainMenuButton", "wait 2") + aliceGame.Screen());
			Assert.Empty(aliceGame.Exceptions());

			// Bob's card asks him to look: he sees her last turn, the result, and it is acknowledged.
			string list = OnlineTests.SignIn(bobGame, "bobby_b").Screen();
			// Although the game is over, Bob's card waits on him until he has seen the result.
			Assert.Equal("card_tab_your_turn alice_a", Card(list, "2_001_Active"));
			bobGame.Do("click GamesList/2_001_ActiveGame(Clone)");
			OnlineTests.WaitFor(bobGame, "GameOver/Result: YOU LOST...");
			end = bobGame.Do("wait 5") + bobGame.Screen();
			Assert.Contains("CoinItem2/Desc: Game Loss\n", end);
			Assert.Contains("CoinItem4/Coins: 30\n", end);
			Assert.Equal(2, (int)bob.Send("GET", "games/" + id)["acknowledgedFinished"]);

			// A rematch invites her again.
			bobGame.Do("click ContentOnline/RematchButton", "wait 2", "click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			OnlineTests.Play(bobGame);
			OnlineTests.WaitFor(bobGame, OnlineTests.Waiting);
			JsonNode rematch = alice.Send("GET", "games/")[0];
			// In the rematch Bob is user1 and Alice user2, with one turn made.
			Assert.Equal("bobby_b alice_a 1", rematch["user1"] + " " + rematch["user2"] + " " + rematch["numTurns"]);
			list = bobGame.Do("click GameUI/Quit/QuitButton", "wait 3") + bobGame.Screen();
			Assert.Equal("card_tab_their_turn alice_a overlay_invited", Card(list, "2_001_Active"));
			Assert.Equal("card_tab_they_won alice_a overlay_loser overlay_winner", Card(list, "4_001_Finished"));
			Assert.Contains("Header/Coins: " + (int)alice.Send("GET", "users/username/bobby_b")["currency"] + "\n", list);
			Assert.Empty(bobGame.Exceptions());
		}
	}

	[Fact]
	public void GamesWaitingOnThePlayerComeFirstFinishedOnesLastAndTheListRefreshes()
	{
		// The 200 starting coins let Alice pay for the 30-coin invite below.
		using (GameServerHost server = GameServerHost.Start(0, new GameServerOptions { StartingCoins = 200 }))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			Rival alice = new Rival(server, "alice_a", true);
			// In order, r[0] to r[5] are dave, erin, fran, gina, hank and ivan.
			Rival[] r = "dave_d erin_e fran_f gina_g hank_h ivan_i".Split(' ').Select(n => new Rival(server, n)).ToArray();
			string theirs = alice.Invite("dave_d");
			string mine = alice.Invite("erin_e");
			r[1].Accept(mine);
			r[1].Turn(mine, 1, 3, 0);
			r[2].Invite("alice_a");
			// Gina wins this game without Alice having seen it, so its card is expected among
			// those waiting on her.
			string lost = alice.Invite("gina_g");
			r[3].Accept(lost);
			r[3].Turn(lost, 1, 0, 3);
			r[3].Send("POST", "games/" + lost + "/finish", "{\"winner\":1}");
			string won = alice.Invite("hank_h");
			r[4].Accept(won);
			r[4].Turn(won, 1, 3, 0);
			alice.Send("POST", "games/" + won + "/finish", "{\"winner\":0}");
			// This invite names a hull and spends 30 of her coins, which come back when Ivan
			// declines.
			string paid = alice.Invite("ivan_i", "giant_hull", 30);

			string list = OnlineTests.SignIn(game, "alice_a").Screen();
			// Fran's invitation comes first, then Gina's unseen result and Erin's turn, while
			// Dave's pending invite sits further down. Hank's game, which Alice finished herself,
			// is the first finished card.
			Assert.Equal("card_tab_your_turn fran_f overlay_invited", Card(list, "2_001_Active"));
			Assert.Equal("card_tab_your_turn gina_g", Card(list, "2_002_Active"));
			Assert.Equal("card_tab_your_turn erin_e", Card(list, "2_003_Active"));
			Assert.Equal("card_tab_their_turn dave_d overlay_invited", Card(list, "2_005_Active"));
			Assert.Equal("card_tab_you_won hank_h overlay_winner overlay_loser", Card(list, "4_001_Finished"));
			Assert.Contains("2_001_ActiveGame(Clone)/Avatar: avatar_sailor", list);

			// Dave accepts and plays, Ivan declines and her coins come back: the next refresh moves Dave's game among
			// hers to play, Ivan's among the finished, and the header follows her account.
			r[0].Accept(theirs);
			r[0].Turn(theirs, 1, 0, 3);
			r[5].Send("POST", "games/" + paid + "/decline");
			// The wait of 11 seconds is expected to cover at least one automatic refresh of the
			// list.
			list = game.Do("wait 11") + game.Screen();
			Assert.Equal("card_tab_declined ivan_i overlay_winner overlay_declined", Card(list, "4_001_Finished"));
			Assert.Contains("Header/Coins: " + (int)alice.Send("GET", "users/me")["currency"] + "\n", list);
			// Dave's game now waits on Alice, so it takes slot 2_003 and pushes Erin's game to
			// 2_004.
			Assert.Equal("card_tab_your_turn dave_d", Card(list, "2_003_Active"));
			Assert.Equal("card_tab_your_turn erin_e", Card(list, "2_004_Active"));

			// Six more games make the ten the game data allows: no new one.
			for (int i = 0; i < 6; i++) alice.Send("POST", "games/random", Random);
			// After another refresh, asking for an online game is refused with the limit message.
			game.Do("wait 11", "click GamesPanel/NewGame", "click NewGamePanel/Online");
			Assert.Contains(OnlineTests.Box + "You can only have 10 active online games at once.", game.Screen());
			Assert.Empty(game.Exceptions());

			// With the server gone, a fresh start shows the connection error in place of the list.
			server.Dispose();
			Assert.Contains("1c_ConnectionError: Could not connect to the game server.", game.Start().Screen());
		}
	}
}
