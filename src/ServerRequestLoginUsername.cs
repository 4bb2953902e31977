/*
 * Registers a new account under a chosen nickname and moves to the profile panel on success.
 * Keystrokes are filtered as they are typed, and the whole name is checked before Server.Register
 * is called. isRegistering is set when the request is sent and cleared when it completes or the
 * panel is shown.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class ServerRequestLoginUsername : ServerRequestOnPress {
    /// <summary>
    /// Matches the upper bound of 14 in IsValidUsername's pattern; changing one without the other
    /// lets the field accept names the check rejects, or the reverse.
    /// </summary>
    public static int USERNAME_MAX_CHARS = 14;

    public UIInput textInputUsername = null;

    private bool isRegistering;

	public ServerRequestLoginUsername() {}

    private void Awake()
    {
        textInputUsername.maxChars = USERNAME_MAX_CHARS;
        textInputUsername.validator = InputValidator;
    }

    private void OnShowPanel() {
        isRegistering = false;
    }

    private void OnHidePanel() {
        if(!isRegistering && !Server.IsLoggedIn) {
        }
    }

    protected override void PerformRequest() 
    {
        string username = textInputUsername.text;

        // check if username is valid
        if (IsValidUsername(username))
        {
            isRegistering = true;

            // create new account
            Server.Register(username, OnRequestComplete);
        } 
        else 
        {
            string title = "Oops!";
            string message = "The nickname you have entered doesn't appear to be valid. Nicknames can only contain alpha-numeric characters, hyphens, and underscores, and must be between 4 and 14 characters.";
            MessageBox.Create(title, message, MessageBox.MessageBoxStyle.Ok, null);
        }
    }

    public static char InputValidator(string currentText, char nextChar)
    {
        Regex reg = new Regex(@"^[A-Z0-9_-]$", RegexOptions.IgnoreCase);

        return reg.IsMatch(nextChar.ToString()) ? nextChar : '\0';
    }

    ///<summary>
    ///Validate previously-collected username before registering
    ///</summary>
    private bool IsValidUsername(string username)
    {
        // Accepts four to fourteen letters, digits, underscores or hyphens, ignoring case. For
        // example, "ab_1" passes, while "abc" is too short.
        Regex reg = new Regex(@"^[A-Z0-9_-]{4,14}$", RegexOptions.IgnoreCase);

        return reg.IsMatch(username);
    }

    private void OnRequestComplete(string text, int status, bool timeout) 
    {
        // Cleared before the status check so that a failed attempt does not leave the flag set.
        isRegistering = false;

        if (status != Server.HTTP_OK)
        {
            MessageBox.Create("Oops!", text, MessageBox.MessageBoxStyle.Ok, null);
            return;
        }

        MainMenu.TransitionToProfilePanel();
    }
}
