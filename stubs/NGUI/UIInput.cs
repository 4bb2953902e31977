// NGUI stand-in: a text field. Typed characters pass the validator and the maxChars limit; its label shows the text.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>Says whether a typed character may be added: returns it (or another) to add, or 0 to refuse it.</summary>
	public delegate char Validator(string currentText, char nextChar);

	public UILabel label;
	/// <summary>The longest text typing may make; 0 has no limit.</summary>
	public int maxChars;
	public Validator validator;

	[SerializeField] string mText = "";
	string prompt;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; ShowText(); }
	}

	void Awake()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null && prompt == null) prompt = label.text;
	}

	/// <summary>Host call (a keyboard): types the characters one at a time; '\b' deletes the last one.</summary>
	public void Type(string typed)
	{
		foreach (char typedChar in typed ?? "")
		{
			char c = typedChar;
			if (c == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); continue; }
			if (char.IsControl(c)) continue;
			if (maxChars > 0 && mText.Length >= maxChars) continue;
			if (validator != null) c = validator(mText, c);
			if (c == '\0') continue;
			mText += c;
		}
		ShowText();
	}

	/// <summary>The label shows the text, or what it first showed (the prompt) while the text is empty.</summary>
	void ShowText()
	{
		if (label == null) return;
		if (prompt == null) prompt = label.text;
		label.text = mText.Length > 0 ? mText : prompt;
	}
}
