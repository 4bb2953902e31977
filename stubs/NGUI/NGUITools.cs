// NGUI stand-in: the static helpers the game and the stand-in call.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Activates or deactivates the object with everything under it.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}

	/// <summary>
	/// NGUI forgets the audio listener it found for its interface sounds (the caller has just switched
	/// cameras). The stand-in plays no interface sounds, so it keeps no listener and there is nothing to forget.
	/// </summary>
	public static void ClearCachedListener() { }
}
