// NGUI stand-in: a text widget. Keeps its text and measures it in lines and characters.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>An average glyph's width as a share of the line height: the stand-in draws no font.</summary>
	const float GlyphWidth = 0.5f;

	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;
	[SerializeField] int mLineWidth;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public UIFont font { get { return mFont; } set { mFont = value; } }
	/// <summary>Widest line in pixels before the text wraps at a space; 0 never wraps.</summary>
	public int lineWidth { get { return mLineWidth; } set { mLineWidth = value; } }

	/// <summary>The text as printed: split at its line breaks and wrapped at lineWidth.</summary>
	List<string> PrintedLines()
	{
		float scale = transform.localScale.x;
		int maxChars = mLineWidth > 0 && scale > 0f ? Math.Max(1, (int)(mLineWidth / scale / GlyphWidth)) : int.MaxValue;
		List<string> result = new List<string>();
		foreach (string line in mText.Replace("\r", "").Split('\n')) Wrap(line, maxChars, result);
		return result;
	}

	/// <summary>Width of the longest line and the number of lines, one unit a line.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			List<string> printed = PrintedLines();
			int longest = 0;
			foreach (string line in printed) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * GlyphWidth, printed.Count);
		}
	}

	static void Wrap(string line, int maxChars, List<string> result)
	{
		while (line.Length > maxChars)
		{
			int cut = line.LastIndexOf(' ', maxChars);
			if (cut <= 0) { result.Add(line.Substring(0, maxChars)); line = line.Substring(maxChars); }
			else { result.Add(line.Substring(0, cut)); line = line.Substring(cut + 1); }
		}
		result.Add(line);
	}
}
