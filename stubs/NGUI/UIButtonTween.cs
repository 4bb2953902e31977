// NGUI stand-in: plays a target's tweens of one group on a click or call, enabling the target first and disabling it when they finish, as its conditions say.
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	/// <summary>The object whose tweens play; its own object when null.</summary>
	public GameObject tweenTarget;
	public int tweenGroup;
	public Trigger trigger = Trigger.OnClick;
	/// <summary>Forward plays Play(true) forward; Reverse plays it backward; Toggle turns each tween around.</summary>
	public Direction playDirection = Direction.Forward;
	/// <summary>Starts each tween from the start of its direction.</summary>
	public bool resetOnPlay;
	/// <summary>What to do when the target is inactive: nothing (no play), or activate it and play.</summary>
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	/// <summary>Deactivates the target when its tweens have all finished in this direction.</summary>
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	/// <summary>Plays the tweens under the target too.</summary>
	public bool includeChildren;
	/// <summary>Gets callWhenFinished (with this component) when the played tweens have all finished.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	/// <summary>Targets played and not yet finished, each with the tweens it waits on.</summary>
	readonly List<KeyValuePair<GameObject, List<UITweener>>> playing = new List<KeyValuePair<GameObject, List<UITweener>>>();

	void OnClick() { if (trigger == Trigger.OnClick) PlayOnTrigger(true); }
	void OnDoubleClick() { if (trigger == Trigger.OnDoubleClick) PlayOnTrigger(true); }

	void OnPress(bool isPressed)
	{
		if (trigger == Trigger.OnPress) PlayOnTrigger(isPressed);
		else if ((trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed)) PlayOnTrigger(true);
	}

	void OnActivate(bool isActive)
	{
		if (trigger == Trigger.OnActivate) PlayOnTrigger(isActive);
		else if ((trigger == Trigger.OnActivateTrue && isActive) || (trigger == Trigger.OnActivateFalse && !isActive)) PlayOnTrigger(true);
	}

	void PlayOnTrigger(bool forward) { if (enabled) Play(forward); }

	/// <summary>Plays the target's tweens of this group; forward follows playDirection, and false plays the other way.</summary>
	public void Play(bool forward)
	{
		GameObject target = tweenTarget != null ? tweenTarget : gameObject;
		if (!target.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			NGUITools.SetActive(target, true);
		}
		if (playDirection == Direction.Reverse) forward = !forward;

		List<UITweener> tweens = new List<UITweener>();
		UITweener[] found = includeChildren ? target.GetComponentsInChildren<UITweener>() : target.GetComponents<UITweener>();
		foreach (UITweener tween in found)
		{
			if (tween.tweenGroup != tweenGroup) continue;
			if (playDirection == Direction.Toggle) tween.Toggle();
			else tween.Play(forward);
			if (resetOnPlay) tween.Reset();
			tweens.Add(tween);
		}
		playing.RemoveAll(p => p.Key == target);
		// Nothing to wait for: finished at once, in the direction played.
		if (tweens.Count == 0) Finished(target, forward ? Direction.Forward : Direction.Reverse);
		else playing.Add(new KeyValuePair<GameObject, List<UITweener>>(target, tweens));
	}

	void Update()
	{
		foreach (KeyValuePair<GameObject, List<UITweener>> p in playing.ToArray())
		{
			if (p.Value.Exists(t => t != null && t.enabled && t.gameObject.activeInHierarchy)) continue;
			playing.Remove(p);
			// They agree on the direction they finished in unless some were turned around meanwhile.
			Direction dir = Direction.Toggle;
			foreach (UITweener tween in p.Value)
			{
				if (tween == null) continue;
				if (dir == Direction.Toggle) dir = tween.direction;
				else if (dir != tween.direction) { dir = Direction.Toggle; break; }
			}
			Finished(p.Key, dir);
		}
	}

	void Finished(GameObject target, Direction dir)
	{
		if (disableWhenFinished != DisableCondition.DoNotDisable && (int)dir == (int)disableWhenFinished && target != null)
			NGUITools.SetActive(target, false);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}
