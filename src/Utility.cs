using System;
using UnityEngine;

/// <summary>
/// Small helpers shared across the game: sound and voice playback that honour the audio settings,
/// NGUI widget toggling, time and angle formatting, layers and easing.
/// </summary>
public static class Utility
{
	private static AudioSource soundSource;

	// One shared 2D source plays the interface sounds and voice lines; it is made on first use.
	private static AudioSource SoundSource
	{
		get
		{
			if (soundSource == null)
			{
				GameObject go = new GameObject("UtilitySound");
				soundSource = go.AddComponent<AudioSource>();
			}
			return soundSource;
		}
	}

	public static void PlaySound(AudioClip clip)
	{
		if (clip != null && AudioSettings.SoundsEnabled)
			SoundSource.PlayOneShot(clip);
	}

	public static void PlayVoice(AudioClip clip)
	{
		if (clip != null && AudioSettings.VoicesEnabled)
			SoundSource.PlayOneShot(clip);
	}

	/// <summary>
	/// Enables or disables every NGUI widget and collider under the object, so it shows and takes
	/// touches, or neither.
	/// </summary>
	public static void EnableWidgetsNGUI(this GameObject go, bool enable)
	{
		foreach (UIWidget widget in go.GetComponentsInChildren<UIWidget>(true))
			widget.enabled = enable;
		foreach (Collider collider in go.GetComponentsInChildren<Collider>(true))
			collider.enabled = enable;
	}

	/// <summary>"1 day", "5 hours", "1 minute", "30 seconds": the largest whole unit.</summary>
	public static string FormatTimeSpan(TimeSpan span)
	{
		if (span.TotalDays >= 1) return Plural((int)span.TotalDays, "day");
		if (span.TotalHours >= 1) return Plural((int)span.TotalHours, "hour");
		if (span.TotalMinutes >= 1) return Plural((int)span.TotalMinutes, "minute");
		return Plural(Math.Max(0, (int)span.TotalSeconds), "second");
	}

	private static string Plural(int count, string unit)
	{
		return count + " " + unit + (count == 1 ? "" : "s");
	}

	/// <summary>The same angle in -180..180 degrees.</summary>
	public static float NormalizeAngle(float angle)
	{
		angle %= 360f;
		if (angle > 180f) angle -= 360f;
		else if (angle < -180f) angle += 360f;
		return angle;
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
			SetLayerRecursively(child.gameObject, layer);
	}

	public static float easeOutQuad(float start, float end, float t)
	{
		return start + (end - start) * (-t * (t - 2f));
	}

	public static Vector3 easeOutQuad(Vector3 start, Vector3 end, float t)
	{
		return start + (end - start) * (-t * (t - 2f));
	}

	public static float easeInOutQuad(float start, float end, float t)
	{
		return start + (end - start) * InOutQuad(t);
	}

	public static Vector3 easeInOutQuad(Vector3 start, Vector3 end, float t)
	{
		return start + (end - start) * InOutQuad(t);
	}

	private static float InOutQuad(float t)
	{
		return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
	}
}
