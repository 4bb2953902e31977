// Unity engine stand-in: coroutines and the things they wait on, on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>Something a coroutine may wait on until it says it is done (level loads, web requests).</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		// What the routine waits on: a frame number, a time, a fixed step, another coroutine or an operation.
		int resumeFrame;
		float resumeTime = float.NegativeInfinity;
		bool waitFixed;
		object waitOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		bool Waiting(bool fixedStep)
		{
			if (waitFixed) return !fixedStep;
			if (fixedStep) return true;
			if (Time.frameCount < resumeFrame || Time.time < resumeTime) return true;
			if (waitOn is Coroutine c) return !c.done;
			if (waitOn is AsyncOperation op) return !op.isDone;
			return false;
		}

		/// <summary>Resumes the routine if what it waits on is over; true when it ran.</summary>
		internal bool Resume(bool fixedStep)
		{
			if (done || Waiting(fixedStep)) return false;
			Advance();
			return true;
		}

		internal void Advance()
		{
			waitFixed = false; waitOn = null; resumeTime = float.NegativeInfinity;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				resumeFrame = Time.frameCount + 1;
				if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				else if (y is WaitForFixedUpdate) waitFixed = true;
				else if (y is Coroutine || y is AsyncOperation) { waitOn = y; resumeFrame = 0; }
				return;
			}
		}
	}
}
