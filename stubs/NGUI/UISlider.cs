// NGUI stand-in: a slider (a bar) holding a value from 0 to 1, shown by the width of its foreground.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	/// <summary>The bar: its scale in the scene is the full bar, and its width follows the value.</summary>
	public Transform foreground;
	/// <summary>Values the slider snaps to, ends included; 0 or 1 does not snap.</summary>
	public int numberOfSteps;

	[SerializeField] float rawValue = 1f;
	[SerializeField] Vector3 fullScale;
	[SerializeField] bool measured;

	public float sliderValue
	{
		get
		{
			if (numberOfSteps < 2) return rawValue;
			return Mathf.RoundToInt(rawValue * (numberOfSteps - 1)) / (float)(numberOfSteps - 1);
		}
		set { rawValue = Mathf.Clamp01(value); ShowValue(); }
	}

	void Awake() { ShowValue(); }

	void ShowValue()
	{
		if (foreground == null) return;
		if (!measured) { measured = true; fullScale = foreground.localScale; }
		foreground.localScale = new Vector3(fullScale.x * sliderValue, fullScale.y, fullScale.z);
	}
}
