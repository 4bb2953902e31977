/*
 * Sends the typed password to Server.Login and moves to the games list once the server answers
 * with HTTP OK.
 */
using UnityEngine;

public class ServerRequestLoginPassword : ServerRequestOnPress {
    public UIInput textInputPassword = null;

	public ServerRequestLoginPassword() {}

    protected override void PerformRequest()
    {
        string password = textInputPassword.text;

        // An empty field is rejected locally without contacting the server.
        if (password.Length <= 0)
        {
            MessageBox.Create("Oops!", "Please enter a password.", MessageBox.MessageBoxStyle.Ok, null);
        }
        else
        {
            Server.Login(password, OnRequestComplete);
        }
    }

    private void OnRequestComplete(string text, int status, bool timeout)
    {
        if (status == Server.HTTP_OK)
        {
            MainMenu.TransitionToGamesList();
        }
    }
}
