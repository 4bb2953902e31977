/*
 * Registers its own GameObject with Game at start so game show and hide toggle it.
 */
using UnityEngine;

public class RegisterGameCamera : MonoBehaviour
{
	private void Start()
	{
		Game.RegisterGameCamera( gameObject );
	}
}
