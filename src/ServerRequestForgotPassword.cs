/*
 * Asks the server to send a password-reset email and reports the outcome in a message box.
 */
using UnityEngine;

public class ServerRequestForgotPassword : ServerRequestOnPress
{
	public ServerRequestForgotPassword() {}

    protected override void PerformRequest() 
    {
        StatusDialog.Show("Sending Email...");

        Server.ForgotPassword(OnRequestComplete);
    }

    private void OnRequestComplete(string text, int status, bool timeout) 
    {
        StatusDialog.Close();
                
        if (status != Server.HTTP_OK)
        {
            MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, null);
            return;
        }

        // The address shown comes from Server.LoginRequestEmail, not from any input on this
        // component.
        MessageBox.Create("Email Sent", "A password reset request has been sent to " + Server.LoginRequestEmail + ".\n\nPlease check your email.\n", MessageBox.MessageBoxStyle.Ok, null);
    }
}
