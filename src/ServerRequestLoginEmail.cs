/*
 * Handles the email step of signing in. A valid address is looked up on the server; a found
 * account moves on to the password panel, and a 404 offers to register the address instead. The
 * typed address is kept in the email field so the confirmation text can repeat it.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;

public class ServerRequestLoginEmail : ServerRequestOnPress {
    public UIInput textInputEmail;
    public GameObject panelRegister;
    public GameObject panelLoginPassword;

    private string email;

	public ServerRequestLoginEmail() {}

    private void Awake()
    {
        textInputEmail.validator = InputValidator;
    }

    protected override void PerformRequest()
    {
        email = textInputEmail.text;
        if (IsValidEmailSyntax(email))
        {
            StatusDialog.Show("Signing In...");

            // we need to set the username to null so that the request doesn't try to log in with a username
            Server.SetLoginParams(email, null, null);

            Server.GetUserByEmail(email, OnRequestComplete);
        }
        else
        {
            string title = "Oops!";
            string message = "The email address you have entered doesn't appear to be valid.";
            MessageBox.Create(title, message, MessageBox.MessageBoxStyle.Ok, null);
        }
    }
    /// <summary>
    /// Filters one keystroke at a time, letting through letters, digits and ._%+@-, and NGUI's
    /// UIInput drops any character for which the validator returns '\0'. Full address syntax is
    /// checked only later, by IsValidEmailSyntax.
    /// </summary>
    public static char InputValidator(string currentText, char nextChar)
    {
        Regex reg = new Regex(@"^[A-Z0-9._%+@-]$", RegexOptions.IgnoreCase);

        return reg.IsMatch(nextChar.ToString()) ? nextChar : '\0';
    }

    public static bool IsValidEmailSyntax(string text)
    {
        Regex reg = new Regex(@"^[a-z0-9._%+-]+@[a-z0-9.-]+\.[a-z]{2,}$", RegexOptions.IgnoreCase);

        return reg.IsMatch(text);
    }

    private void OnRequestComplete(string text, int status, bool timeout)
    {
        StatusDialog.Close();

        if (status != Server.HTTP_OK)
        {
            // A 404 means no account uses this address, so it becomes a registration offer rather
            // than an error.
            if (status == 404)
            {
                StringBuilder confirmEmail = new StringBuilder();
                confirmEmail.Append(email);
                confirmEmail.Append("\n\nAre you sure you want to use this email address?");
                confirmEmail.Append("\n\nAll of your progress and earned currency will be connected to this account.\n");

                MessageBox.Create("Confirm Email", confirmEmail.ToString(), MessageBox.MessageBoxStyle.YesNo, ConfirmMessageBoxCallback);
            }
            else
            {
                MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, null);
            }

            return;
        }

        MainMenu.Transition(panelLoginPassword);
    }

    private void ConfirmMessageBoxCallback(int option)
    {
        // Yes is the confirming choice. Any other choice stays on the email panel.
        if (option == (int)MessageBox.MessageBoxOption.Yes)
        {
            MainMenu.Transition(panelRegister);
        }
    }


}
