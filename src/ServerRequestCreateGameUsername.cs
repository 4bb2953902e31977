/*
 * Starts a game against another player named by nickname or email. PerformRequest checks the typed
 * text and looks the player up on the server. OnSearchRequestComplete then either reports that no
 * such user exists or passes the found name to ServerGameInvite. The isEmailRequest field carries
 * the kind of lookup from the request to its callback, so the not-found message matches what was
 * typed.
 */
using UnityEngine;

public class ServerRequestCreateGameUsername : ServerRequestOnPress 
{
    public UIInput textInputUsername = null;

    private bool isEmailRequest;

	public ServerRequestCreateGameUsername() {}

    private void Awake() 
    {
        // Uses the email validator so that '@' and '.' can be typed, since this field accepts
        // either a nickname or an email.
        textInputUsername.validator = ServerRequestLoginEmail.InputValidator;
    }

    protected override void PerformRequest() 
    {
        string text = textInputUsername.text;

        if (string.IsNullOrEmpty(text))
        {
            string message = "You must enter a nickname or email to search for.";

            MessageBox.Create("Oops!", message, MessageBox.MessageBoxStyle.Ok, null);
            return;
        }

        // cannot start a game with yourself
        if (string.Compare(text, Server.localUser.username, true) == 0)
        {
            ShowSelfCreateDialog();
            return;
        }
        else if (string.Compare(text, Server.localUser.email, true) == 0)
        {
            ShowSelfCreateDialog();
            return;
        }

        isEmailRequest = text.Contains("@");

        if (isEmailRequest)
        {
            // check for valid email syntax
            if (!ServerRequestLoginEmail.IsValidEmailSyntax(text))
            {
                string message = "This does not appear to be a valid email address.";
                MessageBox.Create("Oops!", message, MessageBox.MessageBoxStyle.Ok, null);

                return;
            }

            StatusDialog.Show("Validating\nEmail...");

            // Escaping keeps characters such as '@' and '+' from breaking the URL path.
            string url = "/users/email/" + WWW.EscapeURL(text);
            Server.Get(url, OnSearchRequestComplete);
        }
        else
        {
            StatusDialog.Show("Validating\nNickname...");

            string url = "/users/username/" + WWW.EscapeURL(text);
            Server.Get(url, OnSearchRequestComplete);
        }
    }

    private static void ShowSelfCreateDialog()
    {
        string title = "Oops!";
        string message = "You can't start a game with yourself.";

        MessageBox.Create(title, message, MessageBox.MessageBoxStyle.Ok, null);
    }

    private void OnSearchRequestComplete(string text, int status, bool timeout) 
    {
        StatusDialog.Close();

        if (status != Server.HTTP_OK)
        {
            if(status == 404)
            {
                ShowNotFoundMessage();
            }
            else
            {
                MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, null);
            }

            return;
        }

        // A 200 reply with no username_lower value is treated the same as a 404. The invite uses
        // the lowercase name from the server, not the typed text.
        string username = JsonHelper.getVal(text, "username_lower");

        if (string.IsNullOrEmpty(username))
        {
            ShowNotFoundMessage();
        }
        else
        {
            ServerGameInvite.StartGameWithInvite(username);
        }
    }

    private void ShowNotFoundMessage()
    {
        string message = isEmailRequest ? "A user with that email was not found." : "A user with that nickname was not found.";
        MessageBox.Create("Oops!", message, MessageBox.MessageBoxStyle.Ok, null);
    }
}
