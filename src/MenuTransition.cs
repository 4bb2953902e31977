using UnityEngine;

public class MenuTransition : MonoBehaviour
{
	public GameObject NextPanel;
	public bool RequireLoggedIn = false;
	
	void OnClick()
	{
		// Sign-in is attempted first with a stored session, refreshing it before falling back to a
		// prompt.
		if ( RequireLoggedIn && !Server.IsLoggedIn )
		{
			if( Server.HasSession )
			{
				Server.RefreshSession( new Server.ServerResponse( OnLoginRequestComplete ) );
			}
			else
			{
				PromptLogin();
			}
			return;
		}
		
		DoTransition();
	}

    protected virtual void DoTransition()
    {
        MainMenu.Transition( NextPanel );
    }
	
	/// <summary>
	/// A failed refresh sends the user to the profile panel; success transitions through
	/// DoTransition, with the subclass's checks.
	/// </summary>
	void OnLoginRequestComplete( string text, int status, bool timeout )
	{
		if ( status != Server.HTTP_OK )
		{
			MainMenu.TransitionToProfilePanel();
		}
		else
		{
			DoTransition();
		}
	}
	
	void PromptLogin()
	{
		MessageBox.Create( "Oops!",	"You must be signed in to play online.", MessageBox.MessageBoxStyle.Ok, MessageBoxCallback );
	}
	
	void MessageBoxCallback( int option )
	{
		MainMenu.TransitionToProfilePanel();
	}	
}
