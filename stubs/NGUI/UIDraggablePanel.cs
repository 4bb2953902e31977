// NGUI stand-in: a panel whose contents scroll (the panel moves and its clip shifts the other way); ResetPosition scrolls back to the start.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	Vector3 startPosition;
	Vector2 startClip;
	bool measured;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Awake() { Measure(); }

	void Measure()
	{
		if (measured || panel == null) return;
		measured = true;
		startPosition = transform.localPosition;
		startClip = new Vector2(panel.clipRange.x, panel.clipRange.y);
	}

	/// <summary>Scrolls back to where the contents started: the panel's position and its clip's centre.</summary>
	public void ResetPosition()
	{
		Measure();
		if (!measured) return;
		transform.localPosition = startPosition;
		Vector4 clip = panel.clipRange;
		clip.x = startClip.x;
		clip.y = startClip.y;
		panel.clipRange = clip;
	}
}
