// NGUI stand-in: a font (a prefab in NGUI). A reference font forwards to its replacement.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] UIFont mReplacement;

	/// <summary>The font this one stands for; labels using this font print with it.</summary>
	public UIFont replacement
	{
		get { return mReplacement; }
		set
		{
			for (UIFont f = value; f != null; f = f.mReplacement)
				if (f == this) { Debug.LogError("UIFont " + name + " cannot replace itself"); return; }
			mReplacement = value;
		}
	}
}
