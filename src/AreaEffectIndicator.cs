/*
 * Shows a colored ring that fades in when shown and fades out when hidden, with an optional timer
 * that hides it automatically. Show stores the radius and color, arms the timer and starts the
 * fade-in coroutine. Update counts the timer down and calls Hide, which starts the fade-out; the
 * fade-out disables the renderer at its end. The fade coroutines set isActive themselves, so it
 * turns true when a fade-in starts and false when a fade-out starts.
 */
using UnityEngine;
using System.Collections;

public class AreaEffectIndicator : MonoBehaviour
{
	public Renderer areaEffectRenderer;

	private float areaEffectRadius;
	private bool isActive = false;
	private Color areaEffectColor = Color.white;
	/// <summary>
	/// A negative value means no timed hide is pending; Update only counts down values above zero.
	/// </summary>
	private float timeUntilHide = -1;

	void OnDisable ()
	{
		this.timeUntilHide = -1;
		this.isActive = false;
		this.areaEffectRenderer.enabled = false;
	}

	void Start ()
	{
		this.isActive = false;
		this.areaEffectRenderer.enabled = false;
	}

	void Update ()
	{
		if (this.timeUntilHide > 0)
		{
			this.timeUntilHide -= Time.deltaTime;
			if (this.timeUntilHide <= 0)
			{
				this.Hide();
			}
		}
	}

	public void Show (float radius, Color color, float time)
	{
		// if already active and hasn't changed, return
		if (this.isActive && radius <= this.areaEffectRadius + 0.01f)
		{
			// Only a timer that is already running gets refreshed, so an indicator shown with no
			// timer stays untimed even when a later call passes a positive time.
			if (this.timeUntilHide > 0)
			{
				this.timeUntilHide = time;
			}

			return;
		}

		// A time of zero or less leaves the current timer as it is, so the indicator stays until
		// Hide is called.
		if (time > 0)
		{
			this.timeUntilHide = time;
		}

		this.areaEffectRadius = radius;
		this.areaEffectColor = color;

		// adjust scale relative to size
		this.areaEffectRenderer.transform.localScale = Vector3.one * (radius * 2 - 10);

		// A fade-out still running would hide the indicator again once it ends.
		this.StopAllCoroutines();
		this.StartCoroutine(this.FadeInAreaEffect());
	}

	public void Hide ()
	{
		this.timeUntilHide = -1;
		this.StartCoroutine(this.FadeOutAreaEffect());
	}

	IEnumerator FadeInAreaEffect ()
	{
		this.isActive = true;

		Color fadeColor = this.areaEffectColor;
		this.areaEffectRenderer.enabled = true;

		// alpha grows by the frame time, so the fade takes about one second at any frame rate, and
		// the stored color's own alpha caps the final opacity.
		float alpha = 0;
		while (alpha < 1)
		{
			fadeColor.a = alpha * this.areaEffectColor.a;
			this.areaEffectRenderer.material.color = fadeColor;

			yield return null;

			alpha += Time.deltaTime;
		}
	}

	IEnumerator FadeOutAreaEffect ()
	{
		this.isActive = false;

		Color fadeColor = this.areaEffectColor;

		float alpha = 0;
		while (alpha < 1)
		{
			fadeColor.a = (1 - alpha) * this.areaEffectColor.a;
			this.areaEffectRenderer.material.color = fadeColor;

			yield return null;

			alpha += Time.deltaTime;
		}
		
		// The renderer turns off only when the fade finishes; if Show stops this coroutine first,
		// the renderer stays enabled.
		this.areaEffectRenderer.enabled = false;
	}
}
