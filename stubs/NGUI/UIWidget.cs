// NGUI stand-in: the base of every widget (label, sprite, texture): colour, alpha, pivot, material and size.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	/// <summary>The point of the widget that sits at its transform's position.</summary>
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }

	/// <summary>The widget's size in its own units; the transform's scale turns it into pixels.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Places the widget on whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), pos.z);
	}

	/// <summary>The widget's rectangle in its own units, placed around the transform by the pivot.</summary>
	internal void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		Vector2 size = relativeSize;
		int column = (int)mPivot % 3, row = (int)mPivot / 3;
		// Columns: left, centre, right; rows: top, middle, bottom.
		float x = column == 0 ? 0f : column == 1 ? -size.x * 0.5f : -size.x;
		float y = row == 0 ? -size.y : row == 1 ? -size.y * 0.5f : 0f;
		min = new Vector2(x, y);
		max = new Vector2(x + size.x, y + size.y);
	}
}
