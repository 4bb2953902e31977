/*
 * Plays impact sounds, voice reactions and a particle effect when this body hits an object that
 * carries a FactionComponent. OnCollisionEnter filters each hit and then hands it to
 * playCollisionSound. That method picks a clip and volume from the relative speed and starts a
 * short cooldown on both bodies. Update counts the cooldown down, and further hits are ignored
 * while it runs. Only the faster of the two bodies reacts.
 */
using UnityEngine;

public class CollisionDetect : MonoBehaviour
{
    public float impactThreshold = 1f;
    public float impactThresholdHeavy = 20f;
    public float impactThresholdVoice = 10f;
    public float ignoreTimeAfterCollide = 0.15f;
    
    public GameObject collisionPS;
    
    public AudioClip collideSound;
    public AudioClip collideSoundHeavy;
    public AudioClip collideSoundHeavyExtra;
    
    private float timerIgnore = 0f;
    private VoiceComponent voiceComp;

	private void OnDisable()
	{
		timerIgnore = 0f;
	}

    void Start()
    {
        voiceComp = GetComponent<VoiceComponent>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Ignore if recent collision:
        if (timerIgnore > 0)
        {
            return;
        }
        GameObject other = collision.gameObject;
        // Only hits against faction objects count, so hits against anything without that component
        // produce nothing here.
        if (other == null || other.GetComponent<FactionComponent>() == null)
        {
            return;
        }
        // Ignore if the other object is moving faster:
        if (rigidbody.velocity.sqrMagnitude < other.rigidbody.velocity.sqrMagnitude)
        {
            return;
        }
        float collisionMag = collision.relativeVelocity.magnitude;
        if (AudioSettings.SoundsEnabled)
        {
            playCollisionSound(collision, collisionMag);
        }
        // Instantiate collision prefab:
        if (collisionMag > impactThresholdHeavy && collisionPS != null)
        {
            Instantiate(collisionPS, collision.contacts[0].point, collisionPS.transform.rotation);
        }
    }

    void Update()
    {
        if (timerIgnore > 0)
        {
            timerIgnore -= Time.deltaTime;
        }

    }

    void playCollisionSound(Collision collision, float collisionMag)
    {
        // The voice threshold is checked apart from the sound threshold. With the defaults (voice
        // 10, sound 1), a hit at speed 5 plays a clip but no voice.
        if (collisionMag > impactThresholdVoice)
        {
            voiceComp.PlayCollision(collision.gameObject);
        }
        if (collisionMag > impactThreshold)
        {
            bool heavySound = collisionMag > impactThresholdHeavy;
            float vol = 1;
            if (!heavySound)
            {
                // Light hits scale volume between the two thresholds. For example, speed 10.5 with
                // thresholds 1 and 20 gives (10.5-1)/19 = 0.5.
                vol = Mathf.InverseLerp(impactThreshold, impactThresholdHeavy, collisionMag);
            }
            else if (collideSoundHeavyExtra != null)
            {
                audio.PlayOneShot(collideSoundHeavyExtra, 1);
            }
            AudioClip clipToPlay = heavySound ? collideSoundHeavy : collideSound;
            audio.PlayOneShot(clipToPlay, vol);
            // Set for other object:
            CollisionDetect otherDetect = collision.gameObject.GetComponent<CollisionDetect>();
            if (otherDetect != null)
            {
                otherDetect.timerIgnore = ignoreTimeAfterCollide;
            }
            timerIgnore = ignoreTimeAfterCollide;
        }
    }
}
