// NGUI stand-in: a sprite atlas (a prefab in NGUI): sprite names and pixel sizes. A reference atlas forwards to its replacement.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "";
		public int width;
		public int height;
	}

	[SerializeField] List<Sprite> mSprites = new List<Sprite>();
	[SerializeField] UIAtlas mReplacement;

	/// <summary>The atlas this one stands for; sprite look-ups go to it.</summary>
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set
		{
			for (UIAtlas a = value; a != null; a = a.mReplacement)
				if (a == this) { Debug.LogError("UIAtlas " + name + " cannot replace itself"); return; }
			mReplacement = value;
		}
	}

	public List<Sprite> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value ?? new List<Sprite>(); }
	}

	public Sprite GetSprite(string spriteName)
	{
		foreach (Sprite s in spriteList) if (s.name == spriteName) return s;
		return null;
	}
}
