// NGUI stand-in: the base of every tween: moves a factor 0..1 over simulated time, calls OnUpdate, and a finished Once tween disables itself and reports.
using System;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	/// <summary>Once stops at the end; Loop starts over; PingPong turns back at each end.</summary>
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>Seconds from Play to the first movement.</summary>
	public float delay;
	/// <summary>Seconds from one end to the other.</summary>
	public float duration = 1f;
	/// <summary>Runs on unscaled time, so a slowed game does not slow the interface.</summary>
	public bool ignoreTimeScale = true;
	/// <summary>UIButtonTween plays only the tweens of its group.</summary>
	public int tweenGroup;
	/// <summary>Gets callWhenStarted and callWhenFinished, with the tween as argument.</summary>
	public GameObject eventReceiver;
	public string callWhenStarted;
	public string callWhenFinished;
	public OnFinished onFinished;

	float mFactor;
	float mSign = 1f;
	float mDelayLeft;
	float mLastTime;
	bool mPlayed, mStarted;

	/// <summary>Where the tween is, from 0 (start) to 1 (end), before easing.</summary>
	public float factor { get { return mFactor; } }
	/// <summary>The way it plays (or last played).</summary>
	public Direction direction { get { return mSign > 0f ? Direction.Forward : Direction.Reverse; } }
	/// <summary>Factor change per second, signed by the direction.</summary>
	public float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mSign; } }

	void Start()
	{
		// A tween enabled in the scene plays forward from its start, after its delay.
		if (!mPlayed) mDelayLeft = delay;
	}

	void OnEnable() { mLastTime = Time.realtimeSinceStartup; }

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = ignoreTimeScale ? now - mLastTime : Time.deltaTime;
		mLastTime = now;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
			mDelayLeft = 0f;
		}
		if (!mStarted) { mStarted = true; OnTweenStart(); }

		mFactor += amountPerDelta * dt;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= (float)Math.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = Mathf.Clamp01(2f - mFactor); mSign = -1f; }
			else if (mFactor < 0f) { mFactor = Mathf.Clamp01(-mFactor); mSign = 1f; }
		}
		else if (mSign > 0f ? mFactor >= 1f : mFactor <= 0f)
		{
			Finish();
			return;
		}
		Sample(mFactor, false);
	}

	/// <summary>Plays from where the tween is towards its end (forward) or its start, after the delay.</summary>
	public void Play(bool forward)
	{
		mSign = forward ? 1f : -1f;
		mDelayLeft = delay;
		mPlayed = true;
		mStarted = false;
		mLastTime = Time.realtimeSinceStartup;
		enabled = true;
	}

	/// <summary>Back to the start of the direction it plays in, applied at once; it keeps playing if it was.</summary>
	public void Reset()
	{
		Sample(mSign > 0f ? 0f : 1f, false);
	}

	/// <summary>Plays the other way: forward from the start, back from the end, and reversed midway.</summary>
	public void Toggle()
	{
		Play(mFactor <= 0f ? true : mFactor >= 1f ? false : mSign < 0f);
	}

	/// <summary>Moves the tween to a factor and applies it (eased) through OnUpdate.</summary>
	public void Sample(float factor, bool isFinished)
	{
		mFactor = Mathf.Clamp01(factor);
		float f = mFactor;
		if (method == Method.EaseIn) f = 1f - Mathf.Cos(f * Mathf.PI * 0.5f);
		else if (method == Method.EaseOut) f = Mathf.Sin(f * Mathf.PI * 0.5f);
		else if (method == Method.EaseInOut) f = f - Mathf.Sin(f * Mathf.PI * 2f) / (Mathf.PI * 2f);
		OnUpdate(f, isFinished);
	}

	/// <summary>Jumps to the end of the direction it plays in, stops and reports, as when it gets there.</summary>
	internal void Finish()
	{
		mDelayLeft = 0f;
		Sample(mSign > 0f ? 1f : 0f, true);
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Runs when the tween starts moving, after its delay: sends callWhenStarted to the receiver.</summary>
	protected virtual void OnTweenStart()
	{
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenStarted))
			eventReceiver.SendMessage(callWhenStarted, this, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Applies the eased factor (0 at the start, 1 at the end); isFinished on the last step.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);
}
