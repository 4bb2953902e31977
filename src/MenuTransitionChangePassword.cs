/*
 * Clicking this object opens the main menu's change-password panel.
 */
using UnityEngine;

public class MenuTransitionChangePassword : MonoBehaviour
{
	void OnClick()
	{
		MainMenu.TransitionToChangePasswordPanel();
	}
}
