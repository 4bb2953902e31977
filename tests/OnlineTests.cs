using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

/// <summary>
/// Online matches through the server stand-in: the game as one player (or as both, in turn), the
/// other acting through the server as its game would.
/// </summary>
public class OnlineTests
{
	internal const string Box = "MessageBox/DialogParent/Description: ";
	internal const string Waiting = "WaitBanner/Label: Waiting for your opponent's turn...";
	const string Replaying = "ReplayBanner/Label: Replaying your opponent's turn";

	/// <summary>A new player signs up from the PROFILE tab and is back on the games list.</summary>
	static GameHarness SignUp(GameServerHost server, string nick)
	{
		GameHarness game = new GameHarness(server.BaseUrl);
		game.Start().Start().Do("click Tabs/Profile", "type CreateAccount(Clone)/Email " + nick + "@example.com", "click CreateAccount(Clone)/SignIn",
			"click ButtonsYesNo/Yes", "type LoginUsernamePanel/Nickname " + nick, "click LoginUsernamePanel/CreateAccount", "click Tabs/Games");
		return game;
	}

	/// <summary>A player whose account has a password signs in on a new start.</summary>
	internal static GameHarness SignIn(GameHarness game, string nick)
	{
		game.Start().Start().Do("click Tabs/Profile", "type CreateAccount(Clone)/Email " + nick + "@example.com", "click CreateAccount(Clone)/SignIn",
			"type LoginPasswordPanel/Password secret1", "click LoginPasswordPanel/SignIn");
		return game;
	}

	internal static string WaitFor(GameHarness game, string text, int seconds = 60)
	{
		for (int i = 0; i < seconds * 2; i++)
		{
			string screen = game.Screen();
			if (screen.Contains(text)) return screen;
			game.Do("wait 0.5");
		}
		throw new Xunit.Sdk.XunitException("never showed " + text + ":\n" + game.Screen());
	}

	/// <summary>Once any replay is over, this side launches into zone 4.</summary>
	internal static void Play(GameHarness game)
	{
		while (game.Screen().Contains(Replaying)) game.Do("wait 0.5");
		Assert.True(game.Launch(118));
	}

	[Fact]
	public void ATurnGoesToTheServerAndTheOpponentsTurnIsReplayedAfterTheWait()
	{
		using (GameServerHost server = GameServerHost.Start(0, new GameServerOptions { StartingCoins = 200 }))
		using (GameHarness alice = SignUp(server, "alice_a"))
		{
			Rival bob = new Rival(server, "bobby_b");
			alice.Do("click GamesPanel/NewGame", "click NewGamePanel/Online", "click NewOnlineGamePanel/Random", "click FactionSelect/Confirm",
				"click Powers/anchor_silver", "click PowerupSelect/Confirm");
			Play(alice);
			WaitFor(alice, Waiting);

			// Bob's random request joins her game; his launch lands beside her boat.
			string id = (string)bob.Send("POST", "games/random", "{\"selectedFaction\":\"starter\",\"selectedSkin\":\"starter_blue\"}")["_id"];
			JsonNode sent = bob.Send("GET", "games/" + id + "/turns", "{\"numTurns\":9}");
			Assert.Equal(1, (int)sent["numTurns"]);
			TurnData first = JsonHelper.ToObject<TurnData>(sent["turns"][0].ToJsonString());
			TurnData.BoatData boat = first.p1Boats.Single();
			boat.id = 201;
			boat.x += 8f;
			TurnData second = new TurnData { index = 1, launchData = first.launchData, p1Boats = first.p1Boats, p2Boats = new[] { boat }, score1 = first.score1, score2 = boat.score };
			bob.Send("POST", "games/" + id + "/turns", JsonHelper.ToJson(new[] { second }));

			// Her game polls while the banner shows, replays his turn, then gives her the next.
			WaitFor(alice, Replaying, 15);
			string after = WaitFor(alice, "P2/Score: " + boat.score + "\n");
			Assert.DoesNotContain(Waiting, after);
			Powerup[] powers = TurnManager.instance.powerupManager.allButtons.Select(b => b.Powerup).ToArray();
			Play(alice);
			WaitFor(alice, Waiting);
			sent = bob.Send("GET", "games/" + id + "/turns", "{\"numTurns\":2}");
			Assert.Equal(3, (int)sent["numTurns"]);
			Assert.Equal(2, (int)sent["turns"][0]["index"]);
			Assert.Equal(1, (int)sent["turns"][1]["index"]);

			// His next turn updates the game again: the powers are the same, not made anew.
			TurnData hers = JsonHelper.ToObject<TurnData>(sent["turns"][0].ToJsonString());
			TurnData.BoatData another = boat;
			another.id = 202;
			another.x -= 16f;
			TurnData fourth = new TurnData { index = 3, launchData = first.launchData, p1Boats = hers.p1Boats, p2Boats = hers.p2Boats.Append(another).ToArray(), score1 = hers.score1, score2 = hers.score2 + another.score };
			bob.Send("POST", "games/" + id + "/turns", JsonHelper.ToJson(new[] { fourth }));
			WaitFor(alice, Replaying, 15);
			WaitFor(alice, "P2/Score: " + fourth.score2 + "\n");
			Assert.Equal(powers, TurnManager.instance.powerupManager.allButtons.Select(b => b.Powerup));
			// The power's 25 coins were paid on the server, and the menu shows what is left.
			Assert.Contains("Header/Coins: 175\n", alice.Do("click GameUI/Quit/QuitButton", "wait 2") + alice.Screen());
			Assert.Equal(175, (int)bob.Send("GET", "users/username/alice_a")["currency"]);
			Assert.Empty(alice.Exceptions());
		}
	}

	[Fact]
	public void AnInviteeDeclinesOneInvitationAndAcceptsTheOther()
	{
		using (GameServerHost server = GameServerHost.Start(0))
		using (GameHarness bob = SignUp(server, "bobby_b"))
		using (GameHarness alice = SignUp(server, "alice_a"))
		{
			alice.Do("click GamesPanel/NewGame", "click NewGamePanel/Online", "type NewOnlineGamePanel/Username bobby_b", "click NewOnlineGamePanel/Invite",
				"click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			Play(alice);
			WaitFor(alice, Waiting);
			alice.Do("click GameUI/Quit/QuitButton", "wait 2", "click GamesPanel/NewGame", "click NewGamePanel/Online",
				"type NewOnlineGamePanel/Username bobby_b@example.com", "click NewOnlineGamePanel/Invite", "click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			Play(alice);
			WaitFor(alice, Waiting);

			// Bob sees both invitations, the newer first; he declines it and accepts the other.
			string list = bob.Start().Screen();
			Assert.Contains("2_001_ActiveGame(Clone)/OverlayLeft: overlay_invited", list);
			Assert.Contains("2_002_ActiveGame(Clone)/OverlayLeft: overlay_invited", list);
			bob.Do("click GamesList/2_001_ActiveGame(Clone)");
			Assert.Contains(Box + "alice_a has invited you to play. Would you like to accept?", bob.Screen());
			bob.Do("click ButtonsYesNo/No", "wait 11");
			Assert.Contains("4_001_FinishedGame(Clone)/CardTab: card_tab_declined", bob.Screen());
			bob.Do("click GamesList/2_001_ActiveGame(Clone)", "click ButtonsYesNo/Yes");
			Assert.Contains("FactionSelect/PlayerName: bobby_b", bob.Screen());
			bob.Do("click FactionSelect/Confirm", "click PowerupSelect/Confirm");
			WaitFor(bob, Replaying, 10);
			Play(bob);
			WaitFor(bob, Waiting);
			Assert.Empty(bob.Exceptions());

			// Alice's declined game is finished, and tells her so.
			alice.Start().Do("click GamesList/4_001_FinishedGame(Clone)");
			Assert.Contains(Box + "Your invitation to play was declined by bobby_b.", alice.Screen());
			alice.Do("click ButtonsOk/Ok");
			Assert.Contains("2_001_ActiveGame(Clone)/CardTab: card_tab_your_turn", alice.Screen());
			Assert.Empty(alice.Exceptions());
		}
	}
}

/// <summary>An online player acting through the server as its game would, with its own session cookie.</summary>
sealed class Rival
{
	static readonly HttpClient http = new HttpClient();
	readonly string baseUrl;
	string cookie;

	public Rival(GameServerHost server, string nick, bool withPassword = false)
	{
		baseUrl = server.BaseUrl;
		Send("POST", "users/register", "{\"email\":\"" + nick + "@example.com\",\"username\":\"" + nick + "\"}");
		if (withPassword) Send("POST", "users/password", "{\"password\":\"secret1\"}");
	}

	public JsonNode Send(string method, string path, string json = "{}")
	{
		HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), baseUrl + path) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
		if (cookie != null) request.Headers.Add("Cookie", cookie);
		using (HttpResponseMessage response = http.Send(request))
		{
			string text = response.Content.ReadAsStringAsync().Result;
			Assert.True(response.IsSuccessStatusCode, method + " " + path + ": " + text);
			if (response.Headers.TryGetValues("Set-Cookie", out var cookies)) cookie = cookies.First().Split(';')[0];
			return JsonNode.Parse(text);
		}
	}

	/// <summary>Invites a player by nickname and takes the first turn, as the game does; the game's id.</summary>
	public string Invite(string nick, string powerup = "", int cost = 0)
	{
		string id = (string)Send("POST", "games/create", "{\"game\":{\"user2\":\"" + nick + "\",\"faction1\":\"starter\",\"skin1\":\"starter_red\",\"powerup1\":\"" + powerup + "\"},\"cost\":" + cost + "}")["_id"];
		Turn(id, 0, 0, 0);
		return id;
	}

	public void Accept(string id)
	{
		Send("POST", "games/" + id + "/accept", "{\"selectedFaction\":\"starter\",\"selectedSkin\":\"starter_blue\",\"selectedPowerup\":\"\",\"cost\":0}");
	}

	public void Turn(string id, int index, int score1, int score2)
	{
		Send("POST", "games/" + id + "/turns", JsonHelper.ToJson(new[] { new TurnData { index = index, score1 = score1, score2 = score2 } }));
	}
}
