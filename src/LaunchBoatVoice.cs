/*
 * On this boat's launch notification, reads the launch accuracy and perfect flag from whichever
 * launcher child is present and plays the launch sound. It then starts a coroutine that chooses a
 * launch voice speed from that accuracy. Lower accuracy values count as better.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoiceSpeed = VoiceSet.LaunchSpeed;

public class LaunchBoatVoice : MonoBehaviour
{
    public float accuracyGood = 0.3f;
    public float accuracyGreat = 0.1f;
    public AudioClip LaunchSound;

    void OnEnable()
    {
        NotificationCenter.AddListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
    }

    void OnDisable()
    {
        NotificationCenter.RemoveListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
    }

    private void OnBoatLaunch(Notification note)
    {
        GameObject boatLaunched = note.userInfo as GameObject;
        if (boatLaunched != gameObject)
        {
            return;
        }
        // If no launcher is found, these defaults give a non-perfect launch and, with the default
        // thresholds, the slow voice.
        bool perfectLaunch = false;
        float accuracy = 1f;

        ControlModeFire fireMode = GetComponentInChildren<ControlModeFire>();
        LaunchControlsComponentReplay replayLauncher = GetComponentInChildren<LaunchControlsComponentReplay>();
        LaunchControlsComponentAI aiLaunch = GetComponentInChildren<LaunchControlsComponentAI>();

        // Launchers are checked in order: fire mode, then replay, then AI, and the first one found
        // wins. The AI branch never reports a perfect launch.
        if (fireMode != null)
        {
            perfectLaunch = fireMode.WasPerfectLaunch;
            accuracy = fireMode.AbsTimingAlpha;
        }
        else if (replayLauncher != null)
        {
            perfectLaunch = replayLauncher.WasPerfectLaunch;
            accuracy = replayLauncher.Accuracy;
        }
        else if (aiLaunch != null)
        {
            accuracy = aiLaunch.Accuracy;
        }

        if (AudioSettings.SoundsEnabled)
        {
            audio.PlayOneShot(LaunchSound);
        }
        StartCoroutine(PlayVoice(accuracy, perfectLaunch));
    }

    IEnumerator PlayVoice(float accuracy, bool wasPerfectLaunch)
    {
        // Perfect launches hold the voice back by 0.8 seconds.
        if (wasPerfectLaunch)
        {
            yield return new WaitForSeconds(0.8f);
        }

        VoiceSpeed speed = VoiceSpeed.Slow;
        // With the defaults, 0.05 gives Fast and 0.2 gives Good. A value of 0.3 gives Slow,
        // because it is not below 0.3.
        if (accuracy < accuracyGreat)
        {
            speed = VoiceSpeed.Fast;
        }
        else if (accuracy < accuracyGood)
        {
            speed = VoiceSpeed.Good;
        }
        GetComponent<VoiceComponent>().PlayLaunch(speed);
        yield return null;
    }
}
