/*
 * Exercises the SHIPS tab, the TREASURES tab and the merging of offline coins into an account on
 * sign-up, against a local GameServerHost. Account reads a user straight from the server's store,
 * so balances are checked without the game's session. Register runs the same sign-up clicks as the
 * other test classes and returns the screen.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using GameServer;
using Xunit;

/// <summary>The SHIPS and TREASURES tabs, and coins won offline joining the account on sign-in.</summary>
public class ShopCoinsTests
{
	const string Box = "MessageBox/DialogParent/";
	const string NotEnabled = Box + "Description: Purchasing is not enabled on this device.";

	static string Register(GameHarness game, string email, string nickname)
	{
		game.Do("click Tabs/Profile", "type CreateAccount(Clone)/Email " + email, "click CreateAccount(Clone)/SignIn",
			"click ButtonsYesNo/Yes", "type LoginUsernamePanel/Nickname " + nickname, "click LoginUsernamePanel/CreateAccount");
		return game.Screen();
	}

	static JsonNode Account(GameServerHost server, string nickname)
	{
		// Calls the store's handler directly with the method and path segments, nulls for the last
		// two arguments, and parses its text reply.
		return JsonNode.Parse(server.Store.Handle("GET", new[] { "users", "username", nickname }, null, null).Text);
	}

	[Fact]
	public void TheShipsTabShowsEachCaptainAndItsShipsPricedByTheServer()
	{
		using (GameServerHost server = GameServerHost.Start(0))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start().Start().Do("click Tabs/Ships");
			// Unknown factions have no row, so index i of this list matches the table's row named
			// with two digits, such as 00ShipItem.
			List<Faction> captains = FactionList.Factions.FindAll(f => !f.IsUnknownFaction);
			for (int i = 0; i < captains.Count; i++)
			{
				string item = "ShipsPage/Table/" + i.ToString("00") + "ShipItem(Clone)/";
				string page = game.Screen();
				Assert.Contains(item + "Name: " + captains[i].displayName + "\n", page);
				Assert.Contains(item + "ActivePower/Name: " + captains[i].powerup.displayName + "\n", page);
				Assert.Contains(item + "PassivePower/Description: " + captains[i].powerupPassive.description + "\n", page);
				// Every listed captain and each of its ships shows as owned, with no Buy button.
				Assert.Contains(item + "Owned: OWNED\n", page);
				game.Do("click " + item + "Ships", "wait 1");
				Assert.Contains("SkinSelect/TeamName: " + captains[i].displayName + "\n", game.Screen());
				foreach (FactionSkin ship in captains[i].skins)
				{
					game.Do("click SkinSelect/Ships/" + ship.KeyName);
					string list = game.Screen();
					Assert.Contains("SkinSelect/ShipName: " + ship.displayName + "\n", list);
					Assert.Contains("SkinSelect/Owned: SHIP OWNED\n", list);
					Assert.DoesNotContain("SkinSelect/Buy", list);
				}
				game.Do("click SkinSelect/Back");
			}
			// The server's game data prices every captain, ship and avatar that the screens read.
			Assert.DoesNotContain(game.Log, l => l.Contains("No price data"));
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void CoinsWonOfflineJoinTheAccountOnSignInOnce()
	{
		using (GameServerHost server = GameServerHost.Start(0, new GameServerOptions { StartingCoins = 200 }))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start();
			// As GameOver credits a match won against the computer.
			Currency.AddToLocalCount(77);
			// After a restart, the 77 local coins show while no one is signed in.
			game.Start();
			Assert.Contains("Header/Coins: 77\n", game.Screen());

			string screen = Register(game, "sailor@example.com", "sailor_1");
			Assert.Contains(Box + "Description: Your offline purchases and coins have been synced with this account.", screen);
			// Signing up adds the 77 local coins to the server's starting 200, giving 277, and the
			// local count drops to 0.
			Assert.Contains("Header/Coins: 277\n", screen);
			Assert.Equal(277, (int)Account(server, "sailor_1")["currency"]);
			Assert.Equal(0, Currency.GetLocalCurrencyCount());

			// Signed in, the next start shows the account's balance and has nothing left to sync.
			game.Start().Do("click Tabs/Profile");
			screen = game.Screen();
			Assert.Contains("Header/Coins: 277\n", screen);
			// On the next start the balance comes from the account and no sync message shows.
			Assert.DoesNotContain("synced", screen);
			Assert.Equal(277, (int)Account(server, "sailor_1")["currency"]);

			// Signed out, the balance is this device's own again.
			game.Do("click StatsPage(Clone)/SignOut", "click ButtonsYesNo/Yes");
			// After signing out the header shows 0, because the local coins were moved into the
			// account.
			Assert.Contains("Header/Coins: 0\n", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void TreasuresStayUnboughtThoughTheServerEnablesPurchasing()
	{
		using (GameServerHost server = GameServerHost.Start(0, new GameServerOptions { StartingCoins = 200 }))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start().Start();
			Register(game, "buyer@example.com", "buyer_1");
			Assert.True(Server.PurchasingEnabled);

			game.Do("click Tabs/Treasures");
			// Treasure rows are numbered from 01 because row 00 is the info row, and the Restore
			// Purchases row follows the last shown treasure.
			int shown = TreasuresList.Treasures.FindAll(t => !t.hidden).Count;
			for (int i = 1; i <= shown; i++)
			{
				string item = "Table/" + i.ToString("00") + "TreasureItem(Clone)/";
				game.Do("click " + item + "Buy");
				string screen = game.Screen();
				Assert.Contains(NotEnabled, screen);
				// Each Buy is refused and its cost reads DISABLED, although the server reports
				// purchasing as enabled.
				Assert.Contains(item + "Buy/Cost: DISABLED\n", screen);
				game.Do("click ButtonsOk/Ok");
			}
			game.Do("click Header/GetCoins", "click PurchaseDialog/Items/coins_large/Buy");
			Assert.Contains(NotEnabled, game.Screen());
			game.Do("click ButtonsOk/Ok", "click PurchaseDialog/Close", "click Table/" + (shown + 1).ToString("00") + "RestorePurchases(Clone)");
			Assert.Contains(Box + "Description: Purchasing is currently disabled.", game.Screen());
			game.Do("click ButtonsOk/Ok", "click Table/00TreasuresInfo(Clone)/FreeCoins");
			Assert.Contains(Box + "Description: This feature is currently disabled.", game.Screen());
			game.Do("click ButtonsOk/Ok");

			JsonNode account = Account(server, "buyer_1");
			// No coins changed hands and no purchase was recorded on the account.
			Assert.Equal(200, (int)account["currency"]);
			Assert.Empty(account["iap_purchases"].AsArray());
			Assert.Equal(200, Currency.Count);
			Assert.Contains("Header/Coins: 200\n", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}
}
