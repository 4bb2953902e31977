/*
 * Starts a local game from a click. The tutorial skips faction selection and uses fixed starter
 * skins with no powerups. Other types open the faction-select screen, whose callback launches the
 * game and posts analytics unless the player cancels.
 */
using UnityEngine;

public class LoadGameOnPress : MonoBehaviour
{
	public Game.GameType Type;
	
	void OnClick()
	{
		string player1 = "Player1";
		string player2 = "Player2";

		if ( Type == Game.GameType.Tutorial )
		{
			Game.GameSettings tutorialSettings = new Game.GameSettings();
			tutorialSettings.faction1 = new FactionSkinSelection( "starter", "starter_red" );
			tutorialSettings.faction2 = new FactionSkinSelection( "starter", "starter_blue" );
			tutorialSettings.powerup1 = null;
			tutorialSettings.powerup2 = null;
			Game.BringUpGameForPlay( Type, tutorialSettings );
			return;
		}
		
		if ( Type == Game.GameType.SinglePlayer )
		{
			if ( Server.IsLoggedIn )
			{
				// Only single-player swaps in the signed-in user's name; other types keep both
				// placeholders.
				player1 = Server.localUser.username;
			}
			
			player2 = "Computer";
		}
		
		MainMenu.TransitionToFactionSelect( Type, player1, player2, FactionSelected );
	}
	
	void FactionSelected( Game.GameSettings settings, bool canceled )
	{
		if ( !canceled )
		{
            Game.BringUpGameForPlay( Type, settings );
			AnalyticsHelper.PostCreateGameAnalytics( Type, settings, "local" );
		}
	}
}
