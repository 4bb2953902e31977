using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{
	public float speed = 1.0f;

	/// <summary>
	/// Runs once at start, so changing speed afterwards does not affect animations that are already
	/// set.
	/// </summary>
	void Start ()
	{
		// setup an initial speed for all animations on this object
		foreach (AnimationState state in animation)
		{
			state.speed = speed;
		}
	}
}
