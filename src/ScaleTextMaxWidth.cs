using UnityEngine;

public class ScaleTextMaxWidth : MonoBehaviour {
	public float maxWidth = 1000.0f;
	public UILabel label;

	private string lastText;
	private Vector3 originalScale;

	void Awake()
	{
		if (label == null)
		{
			label = gameObject.GetComponent<UILabel>();
		}
		
		originalScale = label.transform.localScale;
		}

	public void Update()
	{
		// The label is measured again only when its text changes.
		if (label.text != lastText)
		{
			// This is the width in parent units at the original scale. With maxWidth 1000 and a size
			// of 1250, the scale becomes 0.8 of the original.
			float size = label.relativeSize.x * originalScale.x;
			if (size > maxWidth)
			{
				label.transform.localScale = originalScale * maxWidth / size;
			}
			else
			{
				label.transform.localScale = originalScale;
			}
			lastText = label.text;
		}
	}
}
