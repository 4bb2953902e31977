/*
 * Polls once per frame until the particle system is no longer alive, then destroys the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(ParticleSystem))]
public class AutoDestroyParticles : MonoBehaviour
{
	IEnumerator Start()
	{
		while (particleSystem.IsAlive())
		{
			yield return null;
		}

		Destroy(gameObject);
	}
}
