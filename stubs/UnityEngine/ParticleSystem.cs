// Unity engine stand-in: ParticleSystem that emits for its duration in simulated time and counts its particles until they die.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] float systemDuration = 5f;
		[SerializeField] bool looping = true;
		[SerializeField] bool playAwake = true;
		[SerializeField] bool emitting = true;
		[SerializeField] float rate = 10f;
		[SerializeField] float lifetime = 5f;
		[SerializeField] float size = 1f;
		[SerializeField] float rotation;
		[SerializeField] int maxCount = 1000;

		bool playing;
		float elapsed, toEmit;
		// The simulated time at which each living particle dies.
		readonly List<float> deaths = new List<float>();
		float clock;

		/// <summary>Seconds one cycle of emission lasts (set by the host, as the editor did).</summary>
		public float duration { get { return systemDuration; } set { systemDuration = Mathf.Max(0.05f, value); } }
		public bool loop { get { return looping; } set { looping = value; } }
		public bool playOnAwake { get { return playAwake; } set { playAwake = value; } }
		/// <summary>Particles emitted per second while playing.</summary>
		public float emissionRate { get { return rate; } set { rate = Mathf.Max(0f, value); } }
		public float startLifetime { get { return lifetime; } set { lifetime = value; } }
		public float startSize { get { return size; } set { size = value; } }
		/// <summary>Radians.</summary>
		public float startRotation { get { return rotation; } set { rotation = value; } }

		/// <summary>Playing and still inside its duration (or looping).</summary>
		public bool isPlaying { get { return playing && (looping || elapsed < systemDuration); } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) { yield return this; yield break; }
			foreach (Transform t in transform.SelfAndDescendants())
				foreach (ParticleSystem ps in t.gameObject.GetComponents<ParticleSystem>()) yield return ps;
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
				if (!ps.isPlaying) { ps.playing = true; ps.elapsed = 0f; ps.toEmit = 0f; }
		}

		/// <summary>Stops emitting; the living particles live out their lifetime.</summary>
		public void Stop(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false; }

		public void Clear(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.deaths.Clear(); }

		/// <summary>True while emitting or while any particle lives, here or (by default) in a child system.</summary>
		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) if (ps.isPlaying || ps.deaths.Count > 0) return true;
			return false;
		}

		void OnEnable() { if (playAwake) { playing = false; Play(false); } }
		void OnDisable() { Stop(false); Clear(false); }

		void Update()
		{
			float dt = Time.deltaTime;
			clock += dt;
			deaths.RemoveAll(d => d <= clock);
			if (!isPlaying) return;
			float emitTime = looping ? dt : Mathf.Min(dt, systemDuration - elapsed);
			elapsed += dt;
			if (!emitting) return;
			toEmit += rate * emitTime;
			while (toEmit >= 1f)
			{
				toEmit -= 1f;
				if (deaths.Count < maxCount && lifetime > 0f) deaths.Add(clock + lifetime);
			}
		}
	}
}
