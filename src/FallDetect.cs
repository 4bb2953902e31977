/*
 * Detects when a boat leaves the water by raycasting down from traceParent every frame, starting
 * half a second after a spawn or placement notification for this object. On the first miss, it
 * marks the fall, plays a voice and a sound, restores the stored default drag, and posts OnFall.
 * It then starts a second coroutine that waits for the boat to sink below fadeOutThreshold and
 * fades its faction material out. Other components read HasTriggeredFall.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallDetect : MonoBehaviour
{
    public Transform traceParent;
    public LayerMask traceLayers;
    public float fallTraceDistance = 10f;
    public float fastVoiceThreshold = 30f;

    public AudioClip fallSound;
    public float fallSoundVolume = 1f;

    public Material fadeOutMaterial;
    public float fadeOutThreshold = -150f;
    public float fadeOutTime = 1f;

    /// <summary>
    /// Captured in Awake, so these hold the rigidbody's drag values at that point.
    /// </summary>
    public float defaultRBDrag { get; private set; }
    public float defaultRBAngularDrag { get; private set; }

    public bool HasTriggeredFall
    {
        get { return hasTriggeredFall; }
    }
    private bool hasTriggeredFall;

    [HideInInspector]
    public bool isAnchored;

    void Awake()
    {
        defaultRBDrag = rigidbody.drag;
        defaultRBAngularDrag = rigidbody.angularDrag;
    }

    void OnEnable()
    {
        NotificationCenter.AddListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
        NotificationCenter.AddListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
    }

    void OnDisable()
    {
        NotificationCenter.RemoveListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
        NotificationCenter.RemoveListener(OnBoatPlaced, NotificationType.OnBoatPlaced);

        isAnchored = false;
    }

	public void OnBoatSpawn(Notification notify)
	{
		GameObject boatSpawned = (GameObject)notify.userInfo;
        if (gameObject == boatSpawned)
        {
           Reset();
        }
	}

	public void OnBoatPlaced(Notification notify)
	{
		GameObject boatPlaced = (GameObject)notify.userInfo;
		if (gameObject == boatPlaced)
		{
			Reset();
		}
	}

    private void Reset()
    {
        // Stops any running check or fade before restarting, so only one CheckFall loop runs at a
        // time.
        StopAllCoroutines();
        hasTriggeredFall = false;
        StartCoroutine(CheckFall());
    }

    IEnumerator CheckFall()
    {
        // Wait a bit in case we've just spawned/placed a boat
        yield return new WaitForSeconds(0.5f);

        while (!hasTriggeredFall)
        {
            // A hit on any collider in traceLayers within fallTraceDistance counts as water below.
            bool waterBelow = Physics.Raycast(traceParent.position, Vector3.down, fallTraceDistance, traceLayers);
            if (!waterBelow)
            {
                hasTriggeredFall = true;

                Vector2 fallVel = new Vector2(rigidbody.velocity.x, rigidbody.velocity.z);
                // Only horizontal speed decides a fast fall. For example, velocity (18, -40, 24)
                // gives 30, which reaches the default threshold of 30.
                bool fastFall = fallVel.magnitude >= fastVoiceThreshold;
                GetComponent<VoiceComponent>().PlayFall(fastFall);

                // Restore the default drag as the boat falls
                rigidbody.drag = defaultRBDrag;

                if (fallSound != null && AudioSettings.SoundsEnabled)
                {
                    audio.PlayOneShot(fallSound, fallSoundVolume);
                }

                Notification notify = new Notification(NotificationType.OnFall, gameObject);
                NotificationCenter.PostNotification(notify);

                StartCoroutine(CheckFadeOut());
            }
            // Once the fall flag is set, the loop ends on its next check.
            yield return null;
        }
    }

    IEnumerator CheckFadeOut()
    {
        bool bBelowThreshold = false;
        while (!bBelowThreshold)
        {
            bBelowThreshold = transform.position.y < fadeOutThreshold;
            yield return null;
        }

        FactionComponent factionComp = GetComponentInChildren<FactionComponent>();
        Material mat = factionComp.OverrideMaterial(fadeOutMaterial);

        float alpha = 1f;
        Color color = mat.color;
        // Alpha drops by deltaTime/fadeOutTime each frame, so with fadeOutTime 1 the fade takes
        // about one second. The loop exits before writing a value of zero or below, so the last
        // color written keeps a small positive alpha.
        while (alpha > 0f)
        {
            color.a = Mathf.Clamp01(alpha);
            mat.color = color;
            yield return null;
            alpha -= (Time.deltaTime / fadeOutTime);
        }
    }
}
