using GameServer;
using Xunit;

/// <summary>Signing in, out and passwords from the PROFILE tab, against the server stand-in.</summary>
public class AccountTests
{
	/// <summary>
	/// This is the path prefix of the message dialog's lines in the screen text, so an assertion
	/// can match its Title or Description line.
	/// </summary>
	const string Box = "MessageBox/DialogParent/";

	/// <summary>
	/// The helper asserts the CONFIRM EMAIL dialog before it goes on, so a wrong step fails here.
	/// It returns the screen after the nickname is submitted, whether that is an error dialog or
	/// the stats page.
	/// </summary>
	static string Register(GameHarness game, string email, string nickname)
	{
		game.Do("click Tabs/Profile", "type CreateAccount(Clone)/Email " + email, "click CreateAccount(Clone)/SignIn");
		Assert.Contains(Box + "Title: CONFIRM EMAIL", game.Screen());
		game.Do("click ButtonsYesNo/Yes", "type LoginUsernamePanel/Nickname " + nickname, "click LoginUsernamePanel/CreateAccount");
		return game.Screen();
	}

	[Fact]
	public void NewEmailRegistersANicknameStaysSignedInOnTheNextStartAndSignsOut()
	{
		using (GameServerHost server = GameServerHost.Start(0))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			// The first start plays the tutorial; the menu comes with the second.
			game.Start().Start();
			// A top-level domain of any length passes as an address.
			Assert.Contains(Box + "Description: The nickname you have entered doesn't appear to be valid.", Register(game, "first@example.museum", "abc"));
			// The space and the '!' are expected to be dropped, so this nickname is stored as
			// captain_1, while the earlier 'abc' was refused.
			game.Do("click ButtonsOk/Ok", "type LoginUsernamePanel/Nickname cap tain_1!", "click LoginUsernamePanel/CreateAccount");
			Assert.Contains("StatsPage(Clone)/SignOut", game.Screen());
			Assert.Equal("captain_1", Server.localUser.username);

			// The restart reuses the same data folder, so the sign-in is expected to survive it.
			game.Start().Do("click Tabs/Profile");
			Assert.Contains("StatsPage(Clone)/SignOut", game.Screen());
			game.Do("click StatsPage(Clone)/SignOut");
			Assert.Contains(Box + "Title: ARE YOU SURE?", game.Screen());
			game.Do("click ButtonsYesNo/Yes");
			string signedOut = game.Screen();
			Assert.Contains("CreateAccount(Clone)/SignIn", signedOut);
			Assert.DoesNotContain("StatsPage(Clone)", signedOut);

			// A third start shows the sign-in form again, so the sign-out was kept too.
			game.Start().Do("click Tabs/Profile");
			Assert.Contains("CreateAccount(Clone)/SignIn", game.Screen());
			Assert.Empty(game.Exceptions());
		}
	}

	[Fact]
	public void KnownEmailAsksForThePasswordAndOnlyTheRightOneSignsIn()
	{
		using (GameServerHost server = GameServerHost.Start(0))
		using (GameHarness game = new GameHarness(server.BaseUrl))
		{
			game.Start().Start();
			Register(game, "first@example.com", "captain_1");
			// Change is pressed with both password fields still empty.
			game.Do("click StatsPage(Clone)/ChangePassword", "click ChangePasswordPanel/Change");
			Assert.Contains(Box + "Description: Please enter a password.", game.Screen());
			game.Do("click ButtonsOk/Ok", "type Password1 secret1", "type Password2 secret2", "click ChangePasswordPanel/Change");
			Assert.Contains(Box + "Description: Passwords do not match.", game.Screen());
			game.Do("click ButtonsOk/Ok", "type Password1 abc", "type Password2 abc", "click ChangePasswordPanel/Change");
			Assert.Contains(Box + "Description: Password must be at least 6 characters.", game.Screen());
			game.Do("click ButtonsOk/Ok", "type Password1 secret1", "type Password2 secret1", "click ChangePasswordPanel/Change");
			Assert.Contains(Box + "Title: PASSWORD UPDATED!", game.Screen());
			game.Do("click ButtonsOk/Ok", "click StatsPage(Clone)/SignOut", "click ButtonsYesNo/Yes");

			// The nickname check ignores case: CAPTAIN_1 clashes with captain_1.
			Assert.Contains(Box + "Description: That nickname is already taken.", Register(game, "second@example.com", "CAPTAIN_1"));
			// For an email the server already knows, SignIn leads to the password panel, and its
			// own SignIn is first pressed with no password.
			game.Do("click ButtonsOk/Ok", "click LoginUsernamePanel/Cancel", "click Tabs/Profile",
				"type CreateAccount(Clone)/Email first@example.com", "click CreateAccount(Clone)/SignIn", "click LoginPasswordPanel/SignIn");
			Assert.Contains(Box + "Description: Please enter a password.", game.Screen());
			game.Do("click ButtonsOk/Ok", "type LoginPasswordPanel/Password wrong-password", "click LoginPasswordPanel/SignIn");
			// A wrong password leaves the password panel up and nobody signed in.
			Assert.Contains("LoginPasswordPanel/Heading", game.Screen());
			Assert.False(Server.IsLoggedIn);

			game.Do("click LoginPasswordPanel/ForgotPassword");
			Assert.Contains(Box + "Description: A password reset request has been sent to first@example.com.", game.Screen());
			// The server is expected to record exactly one reset request.
			Assert.Single(server.Store.ForgotPasswordRequests);

			game.Do("click ButtonsOk/Ok", "type LoginPasswordPanel/Password secret1", "click LoginPasswordPanel/SignIn");
			// The right password signs in, shown by the signed-in text of the empty games list.
			Assert.Contains("GamesList/1b_EmptyGames: No active online games!", game.Screen());
			Assert.Equal("captain_1", Server.localUser.username);
			Assert.Empty(game.Exceptions());
		}
	}
}
