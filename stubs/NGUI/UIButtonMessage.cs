// NGUI stand-in: forwards a click (or press) on its object to a method of a target object.
using AnimationOrTween;
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	/// <summary>Gets the message; its own object when null.</summary>
	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	/// <summary>Sends to every active object under the target as well.</summary>
	public bool includeChildren;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (trigger == Trigger.OnDoubleClick) Send(); }

	void OnPress(bool isPressed)
	{
		if (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed)) Send();
	}

	/// <summary>Calls functionName on the target, with this button's object as the argument when the method takes one.</summary>
	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;
		if (includeChildren) go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
