// NGUI stand-in: a widget showing one sprite of an atlas by name.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }

	/// <summary>On whole pixels, and scaled to the sprite's pixel size when the atlas knows it.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite sprite = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
		if (sprite == null) return;
		transform.localScale = new Vector3(sprite.width, sprite.height, transform.localScale.z);
	}
}
