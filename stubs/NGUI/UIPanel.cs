// NGUI stand-in: the panel that draws the widgets under it; disabling it hides them. Keeps its clip rectangle.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>Says the widgets under the panel do not move, so NGUI need not check them each frame.</summary>
	public bool widgetsAreStatic;
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	/// <summary>The visible area: centre x, y and size z, w, in the panel's units.</summary>
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
}
