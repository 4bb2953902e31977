/*
 * Validates two password fields and posts the new password to the server. The outcome is reported
 * in message boxes, and on success the view moves to the profile panel.
 */
using UnityEngine;

public class ServerRequestChangePassword : ServerRequestOnPress
{
	public UIInput password1;
	public UIInput password2;
	
	protected override void PerformRequest()
	{
		string pwd1Text = password1.text;
		string pwd2Text = password2.text;
		
		// The checks run in order and each stops at its first failure. Empty fields are reported
		// before a mismatch, and a mismatch before a length under six.
		if (string.IsNullOrEmpty(pwd1Text) || string.IsNullOrEmpty(pwd2Text))
		{
			MessageBox.Create("Oops!", "Please enter a password.", MessageBox.MessageBoxStyle.Ok);
			return;
		}
		
		if (pwd1Text != pwd2Text)
		{
			MessageBox.Create("Oops!", "Passwords do not match.", MessageBox.MessageBoxStyle.Ok);
			return;
		}
		
		if (pwd1Text.Length < 6)
		{
			MessageBox.Create("Oops!", "Password must be at least 6 characters.", MessageBox.MessageBoxStyle.Ok);
			return;
		}
		
		StatusDialog.Show("Changing Password...");

		// Only the first field is sent, because by this point it equals the second.
		object[] keyValuePairs = new object[]
		{
			"password", pwd1Text,
		};
		string data = JsonHelper.createFromArray(keyValuePairs);
	
		Server.Post("users/password", data, OnRequestComplete);
	}

	private void OnRequestComplete(string text, int status, bool timeout)
	{
		StatusDialog.Close();
	
		if (status != Server.HTTP_OK)
		{
			MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok);
		}
		else
		{
			MessageBox.Create("Password Updated!", "Your password has been updated.", MessageBox.MessageBoxStyle.Ok, null);
			
			MainMenu.TransitionToProfilePanel();
		}
	}
}
