/*
 * Plays the start-of-round banner. It stays hidden until an OnRoundIntroStart notification carries
 * the TurnManager. It then shows the one-based round, the current player's name and faction logo,
 * and runs a coroutine. The coroutine tweens in, plays the announcer, waits two seconds, plays a
 * random faction voice line, tweens out, deactivates and posts OnRoundIntroComplete. A reset
 * during the intro stops the coroutine and rewinds both tweens, so completion is not posted in
 * that case.
 */
using UnityEngine;
using System.Collections;

public class RoundIntro : MonoBehaviour 
{
    public UILabel roundLabel;
    public UILabel playerLabel;
    public UITextureInstanced icon;
    public TweenStarter tweenStarterIn;
    public TweenStarter tweenStarterOut;

    private void Awake()
    {
        NotificationCenter.AddListener( new OnNotificationDelegate( OnRoundIntroStart ), NotificationType.OnRoundIntroStart );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnResetGameState ), NotificationType.OnResetGameState );

        // Starts hidden; the start notification is what activates it.
        gameObject.SetActiveRecursively(false);
    }

    private void OnDestroy()
    {
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnRoundIntroStart ), NotificationType.OnRoundIntroStart );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnResetGameState ), NotificationType.OnResetGameState );
    }

    private void OnRoundIntroStart( Notification notify )
    {
        // Activated first, since Unity cannot start a coroutine on an inactive object.
        gameObject.SetActiveRecursively(true);

        // Display the round number.
        TurnManager turnManager = notify.userInfo as TurnManager;
        // The round is zero-based: round 0 shows "Round 1".
        int displayRound = turnManager.round + 1;
        roundLabel.text = "Round " + displayRound;

        // Display the player name.
        string playerName = turnManager.IsPlayer1Turn ? Game.PlayerName1 : Game.PlayerName2;
        playerLabel.text = playerName;

        // Display the icon.
        FactionSkinSelection factionSelect = turnManager.IsPlayer1Turn ? Game.Faction1 : Game.Faction2;
        icon.SetTexture( factionSelect.faction.Logo );

        // Play the intro.
        StartCoroutine( PlayRoundIntro( factionSelect.faction, turnManager.round ) );
    }

    private IEnumerator PlayRoundIntro( Faction faction, int round )
    {
        // Rewinds the out tween so a finished state left from the previous intro does not show
        // during tween-in.
        tweenStarterOut.Reset();
    
        // Tween in.
        yield return tweenStarterIn.Play( true );

        // Play announcer.
        Announcer.PlayRoundStart( round );

        // Play vo.
        yield return new WaitForSeconds( 2f );
        AudioClip clip = faction.Voices.RoundStart.GetRandomSound();
        Utility.PlayVoice( clip );

        // Tween out.
        yield return tweenStarterOut.Play( true );

        // Disable self.
        gameObject.SetActiveRecursively(false);

        // Notify other game objects that the intro is complete.
        Notification note = new Notification( NotificationType.OnRoundIntroComplete );
        NotificationCenter.PostNotification( note );
    }

    private void OnResetGameState( Notification notify )
    {
        // When the intro is not showing there is nothing to stop or rewind.
        if( !gameObject.activeInHierarchy )
        {
            return;
        }

        StopAllCoroutines();
        gameObject.SetActiveRecursively(false);

        tweenStarterIn.ResetAndStop();
        tweenStarterOut.ResetAndStop();
    }
}
