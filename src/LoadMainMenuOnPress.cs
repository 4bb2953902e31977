/*
 * On click, hides the game, first sending tutorial players to the profile panel.
 */
using UnityEngine;

public class LoadMainMenuOnPress : MonoBehaviour
{
	void OnClick()
	{
		if ( Game.IsTutorial )
		{
			MainMenu.TransitionToProfilePanel();
		}
		
		// Deactivate the game.
		Game.HideGame();
	}
}
