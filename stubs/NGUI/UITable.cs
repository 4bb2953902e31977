// NGUI stand-in: lays out its active children in a grid of rows and columns, sized by the widgets under each child.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	/// <summary>Children per row; 0 puts them all in one row.</summary>
	public int columns;
	/// <summary>Space on each side of every cell.</summary>
	public Vector2 padding = Vector2.zero;
	/// <summary>Orders the children by name; otherwise they keep their order under the table.</summary>
	public bool sorted;

	void Start() { Reposition(); }

	/// <summary>Places the children from the table's origin rightwards and downwards, each cell's top-left at its corner.</summary>
	public void Reposition()
	{
		List<Transform> items = new List<Transform>();
		foreach (Transform child in transform) if (child.gameObject.activeSelf) items.Add(child);
		if (items.Count == 0) return;
		if (sorted) items.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int cols = columns > 0 ? Math.Min(columns, items.Count) : items.Count;
		int rows = (items.Count + cols - 1) / cols;
		Vector2[] mins = new Vector2[items.Count], maxs = new Vector2[items.Count];
		float[] widths = new float[cols], heights = new float[rows];
		for (int i = 0; i < items.Count; i++)
		{
			Measure(items[i], out mins[i], out maxs[i]);
			widths[i % cols] = Math.Max(widths[i % cols], maxs[i].x - mins[i].x);
			heights[i / cols] = Math.Max(heights[i / cols], maxs[i].y - mins[i].y);
		}

		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < items.Count; c++)
			{
				int i = r * cols + c;
				Vector3 pos = items[i].localPosition;
				items[i].localPosition = new Vector3(x + padding.x - mins[i].x, -(y + padding.y) - maxs[i].y, pos.z);
				x += widths[c] + padding.x * 2f;
			}
			y += heights[r] + padding.y * 2f;
		}
	}

	/// <summary>The rectangle the child's widgets cover, in the table's units, relative to the child's position.</summary>
	void Measure(Transform child, out Vector2 min, out Vector2 max)
	{
		min = new Vector2(float.MaxValue, float.MaxValue);
		max = new Vector2(float.MinValue, float.MinValue);
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>(true))
		{
			if (!ActiveUnder(w.transform, child)) continue;
			Vector2 lo, hi;
			w.GetLocalRect(out lo, out hi);
			foreach (Vector3 corner in new[] { new Vector3(lo.x, lo.y, 0f), new Vector3(hi.x, lo.y, 0f), new Vector3(lo.x, hi.y, 0f), new Vector3(hi.x, hi.y, 0f) })
			{
				Vector3 p = transform.InverseTransformPoint(w.transform.TransformPoint(corner)) - child.localPosition;
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
		}
		if (min.x > max.x) { min = Vector2.zero; max = Vector2.zero; }
	}

	static bool ActiveUnder(Transform t, Transform top)
	{
		for (; t != null; t = t.parent)
		{
			if (!t.gameObject.activeSelf) return false;
			if (t == top) return true;
		}
		return true;
	}
}
