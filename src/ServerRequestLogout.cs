/*
 * Asks for confirmation before signing out, then calls Server.Logout behind a status dialog.
 */
using UnityEngine;

public class ServerRequestLogout : ServerRequestOnPress 
{
    public ServerRequestLogout() {}

    protected override void PerformRequest() 
    {
        MessageBox.Create("Are you sure?", "Are you sure you want to sign out?", MessageBox.MessageBoxStyle.YesNo, MessageBoxCallback);
    }

    private void OnRequestComplete(string text, int status, bool timeout)
    {
        StatusDialog.Close();
    }

    /// <summary>
    /// Any option other than Yes closes the box without any server call.
    /// </summary>
    private void MessageBoxCallback(int option)
    {
        // Yes confirms. The status dialog is closed on any response.
        if (option == (int)MessageBox.MessageBoxOption.Yes)
        {
            StatusDialog.Show("Signing Out...");

            Server.Logout(OnRequestComplete);
        }
    }
}
