using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the UITweeners under its object (its own and its children's, leaving out those under another
/// TweenStarter) as one animation. The Coroutine that Play returns ends when they have all finished,
/// so a caller can yield on it.
/// </summary>
public class TweenStarter : MonoBehaviour
{
    public Coroutine Play( bool forward )
    {
        return Play( forward, -1f );
    }

    /// <summary>
    /// A duration of zero or more replaces the tweens' own durations. A tween that already sits finished
    /// at the end it would play to starts over from the other end, so the animation shows again.
    /// </summary>
    public Coroutine Play( bool forward, float duration )
    {
        List<UITweener> waitFor = new List<UITweener>();
        foreach( UITweener tween in GetTweens( false ) )
        {
            if( duration >= 0f )
            {
                tween.duration = duration;
            }

            float end = forward ? 1f : 0f;
            if( !tween.enabled && tween.factor == end )
            {
                tween.Sample( 1f - end, false );
            }
            tween.Play( forward );

            // Looping tweens never finish, so they are not waited on.
            if( tween.style == UITweener.Style.Once )
            {
                waitFor.Add( tween );
            }
        }

        // Tweens under an inactive object do not run, so there is nothing to wait on.
        if( !gameObject.activeInHierarchy )
        {
            return null;
        }
        return StartCoroutine( WaitForTweens( waitFor ) );
    }

    /// <summary>
    /// Puts every tween back at its start pose; running tweens keep running.
    /// </summary>
    public void Reset()
    {
        foreach( UITweener tween in GetTweens( true ) )
        {
            tween.Sample( 0f, false );
        }
    }

    /// <summary>
    /// Stops every tween and puts it back at its start pose.
    /// </summary>
    public void ResetAndStop()
    {
        StopAllCoroutines();
        foreach( UITweener tween in GetTweens( true ) )
        {
            tween.enabled = false;
            tween.Sample( 0f, false );
        }
    }

    /// <summary>
    /// Ends the running tweens at once, at the end they were playing to, as if they had got there.
    /// </summary>
    public void SkipToEnd()
    {
        foreach( UITweener tween in GetTweens( true ) )
        {
            if( tween.enabled && tween.style == UITweener.Style.Once )
            {
                tween.Finish();
            }
        }
    }

    private IEnumerator WaitForTweens( List<UITweener> tweens )
    {
        while( tweens.Exists( t => t != null && t.enabled && t.gameObject.activeInHierarchy ) )
        {
            yield return null;
        }
    }

    private List<UITweener> GetTweens( bool includeInactive )
    {
        List<UITweener> tweens = new List<UITweener>();
        Collect( transform, includeInactive, tweens );
        return tweens;
    }

    private void Collect( Transform t, bool includeInactive, List<UITweener> tweens )
    {
        // Another starter's tweens belong to it.
        if( t != transform && t.GetComponent<TweenStarter>() != null )
        {
            return;
        }
        if( !includeInactive && !t.gameObject.activeInHierarchy )
        {
            return;
        }

        tweens.AddRange( t.GetComponents<UITweener>() );
        foreach( Transform child in t )
        {
            Collect( child, includeInactive, tweens );
        }
    }
}
