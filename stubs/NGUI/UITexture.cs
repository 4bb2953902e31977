// NGUI stand-in: a widget showing a whole texture through its material.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] Texture mTexture;

	/// <summary>The texture shown: the widget's own, else its material's.</summary>
	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : material != null ? material.mainTexture : null; }
		set { mTexture = value; }
	}
}
