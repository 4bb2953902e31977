/*
 * Plays character voice lines for a boat, taking clips from its faction's VoiceSet, which is
 * looked up on first use. Each Play method ends in PlayVoice, which plays a random clip and starts
 * WaitForVoice to keep isPlayingVoice true for that clip's length. Interrupting calls first stop
 * the current audio and its timer. Non-interrupting calls are dropped while a line plays. The
 * collision reaction plays at most once, and PlayStop marks it as used as well. Both flags clear
 * on disable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VoiceComponent : MonoBehaviour
{
    private VoiceSet thisVoiceSet;

    private VoiceSet voiceSet
    {
        get
        {
            if (thisVoiceSet == null)
            {
                // Cached after the first lookup, so a faction change afterwards is not picked up.
                thisVoiceSet = GetComponent<FactionComponent>().Faction.Voices;
            }
            return thisVoiceSet;
        }
    }

    private bool isPlayingVoice;
    private Coroutine voiceWait;
    private bool hasPlayedCollisionVoice;

    public float hitReactVoiceChance = 0.5f;

    public bool HasVoicePlaying
    {
        get { return isPlayingVoice; }
    }

    private void OnDisable()
    {
        isPlayingVoice = false;
        hasPlayedCollisionVoice = false;
    }

    public void PlayLaunch(VoiceSet.LaunchSpeed speed)
    {
        switch (speed)
        {
            case VoiceSet.LaunchSpeed.Slow:
                PlayVoice(voiceSet.LaunchSlow, true);
                break;
            case VoiceSet.LaunchSpeed.Good:
                PlayVoice(voiceSet.LaunchGood, true);
                break;
            case VoiceSet.LaunchSpeed.Fast:
                PlayVoice(voiceSet.LaunchFast, true);                
                break;
        }
    }

    public void PlayFall(bool fast)
    {
        StartCoroutine(InternalPlayFall(fast));
    }

    private IEnumerator InternalPlayFall (bool fast)
    {
        VoiceSet.RandomSound voice = fast ? voiceSet.ShootOff : voiceSet.Fall;
        PlayVoice(voice, true);

        // Waits for this boat's own line to finish. The announcer speaks half a second later, and
        // only for the last spawned boat.
        while (isPlayingVoice)
        {
            yield return null;
        }

        // If this was the last spawned boat
        if (TurnManager.instance.lastSpawnedBoat == gameObject)
        {
            yield return new WaitForSeconds(0.5f);
            Announcer.PlayFall(fast);
        }
    }

    public void PlayCollision(GameObject other)
    {
        if (hasPlayedCollisionVoice)
        {
            return; // we've already collided with something
        }
        // A failed roll leaves the flag unset, so later hits can still try.
        if (Random.Range(0f,1f) < hitReactVoiceChance)
        {
            FactionSkinSelection thisSkinSelection = GetComponent<FactionComponent>().factionSkin;
            FactionSkinSelection otherSkinSelection = other.GetComponent<FactionComponent>().factionSkin;
            // On the same skin, this boat says its friendly line. Otherwise the enemy line comes
            // from the other boat's faction voices.
            if (thisSkinSelection == otherSkinSelection)
            {
                PlayVoice(voiceSet.HitReactionFriendly, true);
            }
            else
            {
                VoiceSet.RandomSound enemyReactSound = otherSkinSelection.faction.Voices.HitReactionEnemy;
                PlayVoice(enemyReactSound, true);
            }
            hasPlayedCollisionVoice = true;
        }
    }

    public void PlayPowerup(PowerupDefinition powerup)
    {
        Utility.PlaySound(powerup.activateSound);
        // Only the first matching entry plays. The activation sound plays even when no entry
        // matches.
        foreach (VoiceSet.PowerupSound voice in voiceSet.Powerups)
        {
            if (voice.powerup == powerup)
            {
                PlayVoice(voice.sound, true);
                break;
            }
        }
    }

    public void PlayStop(bool usedPowerupThisTurn)
    {
        hasPlayedCollisionVoice = true;
        if (usedPowerupThisTurn)
        {
            return;
        }
        if (GetComponent<FallDetect>().HasTriggeredFall)
        {
            return;
        }
        int score = GetComponent<ScoreComponent>().Score;
        // Negative scores say nothing. Scores past the end use the last entry, so with the five
        // default groups, a score of 7 plays Stops[4].
        if (score >= 0)
        {
            score = Mathf.Min(score, voiceSet.Stops.Count - 1);
            PlayVoice(voiceSet.Stops[score], false);
        }
    }

    private void PlayVoice(VoiceSet.RandomSound voice, bool interrupt)
    {
        // Reading voiceSet here also triggers the faction lookup.
        if (voiceSet == null || !AudioSettings.VoicesEnabled)
        {
            return;
        }
        if (isPlayingVoice && !interrupt)
        {
            return;
        }
        if (isPlayingVoice)
        {
            audio.Stop();
            // The cut-off line's wait would clear the flag while this line still plays.
            StopCoroutine(voiceWait);
        }
        // If no clip is available, the length is 0 and the flag clears after a zero-length wait.
        float soundPlayLength = voice.PlayRandom(audio);
        voiceWait = StartCoroutine(WaitForVoice(soundPlayLength));
    }

    private IEnumerator WaitForVoice(float length)
    {
        // Set in the coroutine's first step, which StartCoroutine runs at once, so the flag is
        // true before PlayVoice returns.
        isPlayingVoice = true;
        yield return new WaitForSeconds(length);
        isPlayingVoice = false;
    }
}
