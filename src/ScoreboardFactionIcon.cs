/*
 * Shows one player's faction skin icon on the scoreboard. The faction1 flag picks player one or
 * two. The texture is read from the game's current selection on game start and on every game
 * update. The sprite stays hidden from Awake until then and again after returning to the main
 * menu.
 */
using UnityEngine;

public class ScoreboardFactionIcon : MonoBehaviour 
{
    public UITextureInstanced sprite;
    public bool faction1 = true;    // If false, is faction 2.

    private void Awake()
    {
        sprite.enabled = false;

        NotificationCenter.AddListener( new OnNotificationDelegate( OnStartGame ), NotificationType.OnStartGame );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnGameUpdated ), NotificationType.OnGameUpdated );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
    }

    private void OnDestroy()
    {
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnStartGame ), NotificationType.OnStartGame );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnGameUpdated ), NotificationType.OnGameUpdated );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
    }

    private void OnStartGame( Notification note )
    {
        UpdateSprite();
    }

    private void OnGameUpdated( Notification note )
    {
        UpdateSprite();
    }

    private void UpdateSprite()
    {
        // The selection is read at notification time, so a changed skin appears at the next
        // update.
        FactionSkinSelection factionSelect = faction1 ? Game.Faction1 : Game.Faction2;
        sprite.SetTexture( factionSelect.skin.icon );
        sprite.enabled = true;
    }

    private void OnReturnMainMenu( Notification note )
    {
        sprite.enabled = false;
    }
}
