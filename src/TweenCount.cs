/*
 * Counts a label up from zero to the number it showed when CacheMaxVal was called. CacheMaxVal
 * must run before the tween starts, because each update overwrites the label text.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Tween/Count")]
public class TweenCount : UITweener
{
    public UILabel label;

    private int tweenMaxVal;

	public TweenCount() {}

    void Awake()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }
    }

    public void CacheMaxVal()
    {
        if (!int.TryParse(label.text, out tweenMaxVal))
        {
            tweenMaxVal = 0;
        }
    }

    protected override void OnTweenStart()
    {
        // A zero or non-numeric cached value skips the base start step.
        if (tweenMaxVal != 0)
        {
            base.OnTweenStart();
        }
    }

	protected override void OnUpdate (float factor, bool isFinished)
	{
        // For a cached 250, a factor of 0.5 shows 125.
        int val = Mathf.RoundToInt(tweenMaxVal * factor);

		if (label != null)
		{
            label.text = val.ToString();
		}
	}
}
