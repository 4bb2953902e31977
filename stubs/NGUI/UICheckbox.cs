// NGUI stand-in: a checkbox. A click toggles it; checkboxes sharing a radioButtonRoot are exclusive; a change sends functionName(bool) to the receiver.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	/// <summary>The check mark: shown (alpha 1) while checked, hidden (alpha 0) while not.</summary>
	public UISprite checkSprite;
	public bool startsChecked = true;
	/// <summary>The checkboxes under this root that name it as theirs form a radio group: one is checked at a time.</summary>
	public Transform radioButtonRoot;
	/// <summary>Gets functionName(bool) on each change; its own object when null.</summary>
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked, mStarted;

	/// <summary>Before the checkbox starts, setting this sets its starting state; afterwards it is a change, sent to the receiver.</summary>
	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { Set(value, true); }
	}

	void Start()
	{
		mStarted = true;
		mChecked = !startsChecked;
		Set(startsChecked, false);
	}

	void OnClick()
	{
		if (!enabled) return;
		// A checked radio button stays checked until another in its group is.
		if (radioButtonRoot != null && isChecked) return;
		isChecked = !isChecked;
	}

	void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			startsChecked = mChecked = state;
			ShowState();
			return;
		}
		if (mChecked == state) return;
		if (state && radioButtonRoot != null)
			foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (other != this && other.radioButtonRoot == radioButtonRoot) other.Set(false, notify);
		mChecked = state;
		ShowState();
		if (!notify || string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}

	void ShowState()
	{
		if (checkSprite != null) checkSprite.alpha = mChecked ? 1f : 0f;
	}
}
