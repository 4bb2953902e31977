// Unity engine stand-in: AudioClip (a silent clip of a length) and AudioSource, whose playing lasts the clip's length in simulated time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float seconds;

		AudioClip() { }

		/// <summary>Host call: a silent clip lasting the given seconds.</summary>
		public static AudioClip Create(string name, float lengthSeconds)
		{
			if (lengthSeconds < 0f) throw new ArgumentOutOfRangeException(nameof(lengthSeconds));
			return new AudioClip { name = name, seconds = lengthSeconds };
		}

		/// <summary>Seconds the clip lasts at pitch 1.</summary>
		public float length { get { return seconds; } }
	}

	/// <summary>
	/// Plays on unscaled simulated time, as Unity's audio ignores Time.timeScale. The main clip (Play)
	/// is what isPlaying and time report; one-shots sound alongside it until their clip ends or Stop.
	/// </summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip clipRef;
		[SerializeField] float vol = 1f;
		[SerializeField] float pitchValue = 1f;
		[SerializeField] bool looping;
		[SerializeField] bool playAwake = true;

		bool playing, paused;
		float startedAt, pausedAt;
		readonly List<(AudioClip clip, float end)> shots = new List<(AudioClip, float)>();

		public AudioClip clip { get { return clipRef; } set { clipRef = value; } }
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public bool loop { get { return looping; } set { looping = value; } }
		public bool playOnAwake { get { return playAwake; } set { playAwake = value; } }

		public float pitch
		{
			get { return pitchValue; }
			set { float pos = Position(); pitchValue = value; if (playing && !paused) Anchor(pos); }
		}

		static float Now { get { return Time.unscaledTime; } }
		float Rate { get { return Math.Abs(pitchValue); } }

		// Seconds into the clip since Play, unwrapped (past the end when not looping).
		float Position() { return paused ? pausedAt : playing ? (Now - startedAt) * Rate : 0f; }
		void Anchor(float position) { startedAt = Rate > 0f ? Now - position / Rate : Now; }

		public bool isPlaying
		{
			get { return playing && !paused && clipRef != null && (looping || Position() < clipRef.length); }
		}

		/// <summary>The playback position in seconds; 0 when stopped or finished.</summary>
		public float time
		{
			get
			{
				if (clipRef == null || !(playing || paused)) return 0f;
				float pos = Position();
				if (looping) return clipRef.length > 0f ? pos % clipRef.length : 0f;
				return pos < clipRef.length ? pos : 0f;
			}
			set
			{
				if (clipRef == null) return;
				float pos = Mathf.Clamp(value, 0f, clipRef.length);
				if (paused) pausedAt = pos;
				else if (playing) Anchor(pos);
			}
		}

		/// <summary>Starts the clip from its beginning; a paused clip resumes where it was.</summary>
		public void Play()
		{
			if (paused) { paused = false; Anchor(pausedAt); return; }
			playing = true;
			Anchor(0f);
		}

		public void Stop()
		{
			playing = paused = false;
			shots.Clear();
		}

		public void Pause()
		{
			if (!isPlaying) return;
			pausedAt = Position();
			paused = true;
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			shots.RemoveAll(s => s.end <= Now);
			shots.Add((clip, Rate > 0f ? Now + clip.length / Rate : float.PositiveInfinity));
		}


		void OnEnable() { if (playAwake && clipRef != null) Play(); }
		void OnDisable() { Stop(); }
	}
}
