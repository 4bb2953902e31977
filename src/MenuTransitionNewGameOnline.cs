/*
 * Adds a cap on active online games to the base transition. The limit is the upgraded maximum for
 * users who bought extra games, otherwise the default. At or above the limit a message box appears
 * instead.
 */
using UnityEngine;

public class MenuTransitionNewGameOnline : MenuTransition
{
    protected override void DoTransition()
    {
        // Limit the number of games a user can start.
        GlobalGameData.GameData gameData = Server.GlobalGameData.gameData;
        int maxAllowedGames = Server.localUser.HasPurchasedExtraGames() ? gameData.maxActiveGamesUpgrade : gameData.maxActiveGamesDefault;
        // With a limit of 5, five active games already block a sixth.
        if ( Server.numActiveOnlineGames >= maxAllowedGames )
        {
            string message = string.Format("You can only have {0} active online games at once.\n\nFinish one of your currently active games before starting another.", maxAllowedGames);
            MessageBox.Create("Oops!", message, MessageBox.MessageBoxStyle.Ok, null);
        }
        else
        {
            base.DoTransition();
        }
    }
}
