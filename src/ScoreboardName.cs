/*
 * Shows one player's name on the scoreboard, read once at game start from the name picked by the
 * Faction1 flag. The label is hidden from Awake until then and after returning to the main menu.
 * Unlike the icon, the name is not refreshed on game updates.
 */
using UnityEngine;

public class ScoreboardName : MonoBehaviour 
{
    public bool Faction1 = true;    // If false, is faction 2.

    private UILabel label;

    private void Awake()
    {
        // Get reference to the label.
        label = GetComponent<UILabel>();
        label.enabled = false;

        // Register for notifications.
        NotificationCenter.AddListener( new OnNotificationDelegate( OnStartGame ), NotificationType.OnStartGame );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
    }

    private void OnDestroy()
    {
        // Unregister for notifications.
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnStartGame ), NotificationType.OnStartGame );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
    }

    private void OnStartGame( Notification note )
    {
        label.text = Faction1 ? Game.PlayerName1 : Game.PlayerName2;
        label.enabled = true;
    }

    private void OnReturnMainMenu( Notification note )
    {
        label.enabled = false;
    }
}
