/*
 * Displays one player's score and animates changes. Update polls the score manager every frame. On
 * a change it restarts a coroutine that counts from the last value to the new one, tinted green
 * for gains or red for losses, then fades back to white. An initial sync sets the number at once
 * without animating, and returning to the main menu resets it to zero.
 */
using UnityEngine;
using System.Collections;

public class ScoreboardScore : MonoBehaviour 
{
    public bool Faction1 = true;    // If false, is faction 2.

    private UILabel label;
    private int lastScore = 0;

    private void Awake()
    {
        NotificationCenter.AddListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnScoreSyncInitial ), NotificationType.OnScoreSyncInitial );

        label = GetComponent<UILabel>();
        Reset();
    }

    private void OnDestroy()
    {
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnScoreSyncInitial ), NotificationType.OnScoreSyncInitial );
    }

    private void OnReturnMainMenu( Notification note )
    {
        Reset();
        StopAllCoroutines();
    }

    private void OnScoreSyncInitial( Notification note )
    {
        StopAllCoroutines();

        // Setting lastScore here keeps Update from animating the synced value.
        lastScore = GetScore();
        label.text = string.Format( "{0}", lastScore );
        label.color = Color.white;
    }

    private int GetScore()
    {
        return TurnManager.instance.scoreManager.GetScoreForPlayer( Faction1 );
    }

    private void Reset()
    {
        lastScore = 0;
        label.text = "0";
        label.color = Color.white;
    }

    private void Update()
    {
        if( TurnManager.instance == null )
        {
            return;
        }

        int score = GetScore();
        if( score != lastScore )
        {
            StopAllCoroutines();
            StartCoroutine( UpdateScore( lastScore, score ) );
            // Stored right after starting, so the next frame sees no change; a later change counts
            // from this target, not from the number shown mid-count.
            lastScore = score;
        }
    }

    private IEnumerator UpdateScore( int oldScore, int score )
    {
        int delta = score - oldScore;
        Color color = delta > 0 ? Color.green : Color.red;
        label.color = color;

        // Count to the desired result.
        int displayScore = oldScore;
        // Steps one point every 0.15 seconds: from 3 to 6 it shows 3, 4 and 5, then the line below
        // shows 6, after 0.45 seconds in all.
        while( displayScore != score )
        {
            label.text = string.Format( "{0}", displayScore );
            yield return new WaitForSeconds( .15f );

            displayScore += delta > 0 ? 1 : -1;
        }
        label.text = string.Format( "{0}", score );

        // Move back to white.
        float alpha = 0f;
        // alpha grows by frame time, so the fade back to white lasts about one second.
        while( alpha < 1f )
        {
            label.color = Color.Lerp( color, Color.white, alpha );
            yield return null;
            alpha += Time.deltaTime;
        }

        label.color = Color.white;
    }
}
