// Unity engine stand-in: Animation with named AnimationStates that play over their clip's length in simulated time; AnimationClip, WrapMode.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		float seconds;

		/// <summary>How states of this clip end; Default leaves it to the Animation's wrapMode.</summary>
		public WrapMode wrapMode = WrapMode.Default;

		AnimationClip() { }

		/// <summary>Host call: a clip lasting the given seconds. Clips here carry no curves.</summary>
		public static AnimationClip Create(string name, float lengthSeconds, WrapMode wrapMode = WrapMode.Default)
		{
			return new AnimationClip { name = name, seconds = Mathf.Max(0f, lengthSeconds), wrapMode = wrapMode };
		}

		public float length { get { return seconds; } }
	}

	/// <summary>One clip on an Animation under a name, with its own time and speed.</summary>
	public sealed class AnimationState
	{
		readonly Animation owner;
		WrapMode mode = WrapMode.Default;

		internal AnimationState(Animation owner, string name, AnimationClip clip)
		{
			this.owner = owner;
			this.name = name;
			this.clip = clip;
		}

		public string name { get; }
		public AnimationClip clip { get; }
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public float length { get { return clip.length; } }

		/// <summary>The state's own mode, else its clip's, else the Animation's.</summary>
		public WrapMode wrapMode
		{
			get
			{
				if (mode != WrapMode.Default) return mode;
				if (clip.wrapMode != WrapMode.Default) return clip.wrapMode;
				return owner.wrapMode;
			}
			set { mode = value; }
		}

		/// <summary>Moves time on by dt; a Once (or Default) state at its end stops and rewinds.</summary>
		internal void Advance(float dt)
		{
			time += dt * speed;
			WrapMode w = wrapMode;
			if (w != WrapMode.Once && w != WrapMode.Default) return;
			if (speed >= 0f ? time >= length : time <= 0f) { enabled = false; time = 0f; weight = 0f; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField] AnimationClip defaultClip;
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[SerializeField] List<string> clipNames = new List<string>();
		[SerializeField] bool playAuto = true;
		[SerializeField] WrapMode mode = WrapMode.Default;
		List<AnimationState> states;

		/// <summary>The default clip, which Play() plays.</summary>
		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }
		public bool playAutomatically { get { return playAuto; } set { playAuto = value; } }
		public WrapMode wrapMode { get { return mode; } set { mode = value; } }

		List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					for (int i = 0; i < clips.Count; i++) if (clips[i] != null) states.Add(new AnimationState(this, clipNames[i], clips[i]));
				}
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("AddClip: the clip is null"); return; }
			int i = clipNames.IndexOf(newName);
			if (i >= 0) { clips.RemoveAt(i); clipNames.RemoveAt(i); States.RemoveAll(s => s.name == newName); }
			clips.Add(clip);
			clipNames.Add(newName);
			States.Add(new AnimationState(this, newName, clip));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public bool isPlaying { get { return States.Exists(s => s.enabled); } }

		/// <summary>Plays the default clip; false when there is none.</summary>
		public bool Play()
		{
			if (defaultClip == null) return false;
			AnimationState s = States.Find(x => x.clip == defaultClip);
			if (s == null) { AddClip(defaultClip, defaultClip.name); s = this[defaultClip.name]; }
			return Play(s);
		}

		/// <summary>Plays the named state and stops the others; one already playing goes on from where it is.</summary>
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			return Play(s);
		}

		bool Play(AnimationState s)
		{
			foreach (AnimationState other in States)
				if (other != s && other.enabled) { other.enabled = false; other.time = 0f; other.weight = 0f; }
			s.enabled = true;
			s.weight = 1f;
			return true;
		}

		/// <summary>Stops every state and rewinds it.</summary>
		public void Stop()
		{
			foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; s.weight = 0f; }
		}

		public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

		/// <summary>Applies the states at their current times. The stand-in's clips carry no curves, so nothing is written.</summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		void OnEnable() { if (playAuto) Play(); }

		void Update()
		{
			foreach (AnimationState s in States.ToArray()) if (s.enabled) s.Advance(Time.deltaTime);
		}
	}
}
