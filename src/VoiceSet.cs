/*
 * Holds one faction's voice clips grouped by situation, and RandomSound picks a clip from each
 * group. For each instance, RandomSound remembers the clip it last returned and rerolls up to five
 * times to avoid repeating it. That memory lives in a static dictionary shared by all sets. The
 * constructor pre-fills Stops with five empty groups, which VoiceComponent indexes by score.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VoiceSet
{
    public enum LaunchSpeed
    {
        Slow,
        Good,
        Fast
    }

    [System.Serializable]
    public class RandomSound
    {
        public List<AudioClip> Sounds;

        /// <summary>
        /// Keyed by RandomSound instance and shared across every VoiceSet. No entries are removed
        /// in this class.
        /// </summary>
        private static Dictionary<RandomSound, AudioClip> lastPlayedSounds = new Dictionary<RandomSound, AudioClip>();
        public AudioClip GetRandomSound()
        {
            AudioClip randSound = null;
            if (Sounds != null && Sounds.Count > 0)
            {
                randSound = FindRandomSound();
                // Single-clip groups skip the repeat check and are not recorded.
                if (Sounds.Count > 1)
                {
                    AudioClip lastRand = GetLastPlayedSound();
                    // With two clips, a repeat survives the first pick and all five rerolls with
                    // chance (1/2)^6 = 1/64.
                    for (int i = 0; randSound == lastRand && i < 5; ++i)
                    {
                        randSound = FindRandomSound();
                    }
                    lastPlayedSounds[this] = randSound;
                }
            }
            return randSound;
        }

        public float PlayRandom(AudioSource audio)
        {
            // A null or destroyed AudioSource yields 0 and plays nothing.
            if (!audio)
            {
                return 0f;
            }
            AudioClip randomClip = GetRandomSound();
            if (randomClip == null)
            {
                return 0f;
            }
            audio.PlayOneShot(randomClip, 1f);
            // The clip length lets callers time how long the line is considered playing.
            return randomClip.length;
        }

        private AudioClip FindRandomSound()
        {
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Count-1.
            int randSoundIdx = Random.Range(0, Sounds.Count);
            return Sounds[randSoundIdx];
        }

        private AudioClip GetLastPlayedSound()
        {
            if (lastPlayedSounds.ContainsKey(this))
            {
                return lastPlayedSounds[this];
            }
            return null;
        }
    }

    [System.Serializable]
    public class PowerupSound
    {
        public PowerupDefinition powerup;
        public RandomSound sound;
    }

    public RandomSound Fall;
    public RandomSound ShootOff;

    public RandomSound HitReactionEnemy;
    public RandomSound HitReactionFriendly;

    public RandomSound TeamSelect;
    public RandomSound LaunchSlow;
    public RandomSound LaunchGood;
    public RandomSound LaunchFast;

    public RandomSound RoundStart;
    public RandomSound WinGame;
    public RandomSound LoseGame;

    public RandomSound ViewSkins;
    public List<RandomSound> Stops = new List<RandomSound>();
    public List<PowerupSound> Powerups;

    public VoiceSet()
    {
        // One group for each of five score slots.
        for (int i = 0; i < 5; ++i)
        {
            Stops.Add(new RandomSound());
        }
    }
}
