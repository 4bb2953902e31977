/*
 * On click, forwards its configured message to the main menu unless it is empty.
 */
using UnityEngine;

public class MenuSendMessage : MonoBehaviour
{
	public string Message;
	
	void OnClick()
	{
		if ( Message != string.Empty )
		{
			MainMenu.SendCustomMessage( Message );
		}
	}
}
