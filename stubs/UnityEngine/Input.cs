// Unity engine stand-in: Input, played from touches and keys that the host queues, one frame at a time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

	public struct Touch
	{
		int m_FingerId;
		Vector2 m_Position, m_Delta;
		TouchPhase m_Phase;

		internal Touch(int fingerId, Vector2 position, Vector2 delta, TouchPhase phase)
		{
			m_FingerId = fingerId; m_Position = position; m_Delta = delta; m_Phase = phase;
		}

		public int fingerId { get { return m_FingerId; } }
		/// <summary>Screen pixels, origin bottom-left.</summary>
		public Vector2 position { get { return m_Position; } }
		/// <summary>How far the finger moved since the last frame.</summary>
		public Vector2 deltaPosition { get { return m_Delta; } }
		public TouchPhase phase { get { return m_Phase; } }
	}

	public static class Input
	{
		/// <summary>One frame of a key: pressed this frame, down during it, released this frame.</summary>
		struct KeyFrame { public KeyCode key; public bool down, held, up; }

		static readonly Queue<Touch?> touchFrames = new Queue<Touch?>();
		static readonly Queue<KeyFrame> keyFrames = new Queue<KeyFrame>();
		static Touch[] touches = new Touch[0];
		static KeyFrame keys;

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKey(KeyCode key) { return key != KeyCode.None && keys.key == key && keys.held; }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && keys.key == key && keys.down; }

		// ---- the host's side ----

		static int Frames(float seconds) { return Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)); }

		/// <summary>One finger: down at from, moving to it over the seconds, lifted there on the frame after.</summary>
		public static void QueueTouchDrag(Vector2 from, Vector2 to, float seconds)
		{
			touchFrames.Enqueue(new Touch(0, from, Vector2.zero, TouchPhase.Began));
			int n = Frames(seconds);
			Vector2 last = from;
			for (int k = 1; k <= n; k++)
			{
				Vector2 p = k == n ? to : from + (to - from) * ((float)k / n);
				Vector2 delta = p - last;
				touchFrames.Enqueue(new Touch(0, p, delta, delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved));
				last = p;
			}
			touchFrames.Enqueue(new Touch(0, to, Vector2.zero, TouchPhase.Ended));
		}


		/// <summary>The key goes down for one frame and comes up on the next.</summary>
		public static void PressKey(KeyCode key) { HoldKey(key, 0f); }

		/// <summary>The key goes down and stays down for the seconds (at least a frame), then comes up.</summary>
		public static void HoldKey(KeyCode key, float seconds)
		{
			int n = Frames(seconds);
			for (int k = 0; k < n; k++) keyFrames.Enqueue(new KeyFrame { key = key, down = k == 0, held = true });
			keyFrames.Enqueue(new KeyFrame { key = key, up = true });
		}

		/// <summary>No queued touch or key is left to play.</summary>

		/// <summary>Before each frame: the next queued touch and key state become current.</summary>
		internal static void Advance()
		{
			Touch? t = touchFrames.Count > 0 ? touchFrames.Dequeue() : null;
			touches = t.HasValue ? new[] { t.Value } : new Touch[0];
			keys = keyFrames.Count > 0 ? keyFrames.Dequeue() : new KeyFrame();
		}

		internal static void Clear()
		{
			touchFrames.Clear(); keyFrames.Clear();
			touches = new Touch[0];
			keys = new KeyFrame();
		}
	}
}
