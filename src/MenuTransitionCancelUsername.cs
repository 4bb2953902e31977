using UnityEngine;

public class MenuTransitionCancelUsername : MonoBehaviour
{
	void OnClick()
	{
		// If the social token is active, cancel to the profile panel.
		// Otherwise, we're logging in via email and need the previous entry.
		if ( Server.HasLoginRequestSocialToken )
		{
			MainMenu.TransitionToProfilePanel();
		}
		else
		{
			MainMenu.TransitionToLoginEmail();
		}
	}
}
