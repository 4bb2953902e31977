/*
 * Shows one player's remaining launches this round as a row of full and empty counter sprites.
 * Counting starts only after the first OnTurnStarted notification and only while the game is
 * visible. Update polls the turn manager and redraws only when the count changes. Returning to the
 * main menu hides the sprites and waits for the next turn start.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreboardShipCounter : MonoBehaviour 
{
    public bool Faction1 = true;    // If false, is faction 2.
    public List<UISprite> counters = new List<UISprite>();
    public string spriteNameFull = "ShipCounter";
    public string spriteNameEmpty = "ShipCounterEmpty";

    /// <summary>
    /// Set to -1 by disableSprites, so a non-negative count read next differs and redraws the row.
    /// </summary>
    private int lastNumShips = -1;
    private bool hasStartedTurn = false;

    private void Awake()
    {
        NotificationCenter.AddListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnTurnStarted ), NotificationType.OnTurnStarted );

        disableSprites();
    }

    private void OnDestroy()
    {
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnTurnStarted ), NotificationType.OnTurnStarted );
    }

    private void Update()
    {
        if( TurnManager.instance == null || !Game.GameVisible || !hasStartedTurn )
        {
            return;
        }

        // Player index 0 is faction one and 1 is faction two.
        int numShips = TurnManager.instance.GetTurnsLeftThisRoundForPlayer( Faction1 ? 0 : 1 );
        if( numShips != lastNumShips )
        {
            lastNumShips = numShips;
            UpdateShipCount( numShips );
        }
    }

    private void UpdateShipCount( int numShips )
    {
        for( int i = 0; i < counters.Count; ++i )
        {
            // Example: 3 ships over 5 counters fill indexes 0 to 2 and leave 3 and 4 empty; a
            // count above the list size fills them all.
            bool full = i < numShips;
            counters[i].spriteName = full ? spriteNameFull : spriteNameEmpty;
            counters[i].enabled = true;
        }
    }

    private void OnReturnMainMenu( Notification note )
    {
        disableSprites();
        hasStartedTurn = false;
    }

    private void OnTurnStarted( Notification note )
    {
        hasStartedTurn = true;
    }

    private void disableSprites()
    {        
        foreach( UISprite sprite in counters )
        {
            sprite.enabled = false;
        }
        lastNumShips = -1;
    }
}
