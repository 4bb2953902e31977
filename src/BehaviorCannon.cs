/*
 * Pushes enemy boats near this boat away from it with an impulse that weakens with distance. It
 * then spawns firing particles and shakes the main camera. The same sphere query and faction
 * filter decide AI use: one enemy collider with a rigidbody inside maxRadius is enough.
 */
using UnityEngine;
using System.Collections.Generic;

public class BehaviorCannon : BehaviorBoatModifier {

	public GameObject particlePrefab;
	public List<Vector3> particleFireRotations;
	public Vector3 spawnOffset;
	/// <summary>
	/// Radius of the overlap sphere, and also the distance at which the push falls to
	/// forceStrengthMaxRadius.
	/// </summary>
	public float maxRadius = 10f;
	public float forceStrengthMinRadius = 50f;
	public float forceStrengthMaxRadius = 10f;
	public float cameraShakeMag = 2f;
	public float cameraShakeTime = 0.5f;

	protected override void StaticApplyModifier (GameObject boat) {
		FactionComponent factionComponent = boat.GetComponent<FactionComponent>();

		Collider[] colliders = Physics.OverlapSphere(boat.transform.position, maxRadius);
		foreach (Collider c in colliders) {

			// Filter out boats without rigidbody, or self
			if (c.rigidbody == null || c.gameObject == boat) {
				// Colliders without a rigidbody can't be pushed, and the boat must not push
				// itself.
				continue;
			}

			FactionComponent otherFactionComponent = c.gameObject.GetComponent<FactionComponent>();
			if (otherFactionComponent == null) {
				// Anything without a faction, such as scenery with a rigidbody, is ignored.
				continue;
			}

			// Only affect enemies
			bool isFriendly = otherFactionComponent.playerIndex == factionComponent.playerIndex;
			if (isFriendly) {
				continue;
			}

			Vector3 dir = c.transform.position - boat.transform.position;
			// The force falls off in a straight line with distance. With the defaults, an enemy 5
			// units away gives t = 0.5 and a force of Lerp(50, 10, 0.5) = 30; at 10 units or more
			// the force is 10.
			float t = Mathf.Clamp01(dir.magnitude / maxRadius);
			float force = Mathf.Lerp(forceStrengthMinRadius, forceStrengthMaxRadius, t);
			// An impulse changes momentum at once, so a heavier enemy gains less speed from the
			// same push.
			c.rigidbody.AddForce(dir.normalized * force, ForceMode.Impulse);
		}

		if (particlePrefab != null) {
			foreach (Vector3 orientation in particleFireRotations) {
				Quaternion fireRotation = boat.transform.rotation;
				// Each entry holds Euler angles relative to the boat's rotation, and each entry
				// makes one particle instance; an empty list spawns none.
				fireRotation *= Quaternion.Euler(orientation);

				// The spawn point is 3 units along the fire direction; spawnOffset is added in
				// world space and is not rotated.
				Vector3 pos = boat.transform.position + spawnOffset + (fireRotation * Vector3.forward * 3f);

				GameObject.Instantiate(particlePrefab, pos, fireRotation);
			}
		}

		// The shake runs even when no enemy was in range.
		Game.MainGameCamera.StartCameraShake(cameraShakeMag, cameraShakeTime);
	}

	protected override void StaticUnapplyModifier (GameObject boat) {}

	protected override bool ShouldActivateForAIBoat (GameObject boat) {
		FactionComponent factionComponent = boat.GetComponent<FactionComponent>();

		int enemyCountInRange = 0;
		Collider[] colliders = Physics.OverlapSphere(boat.transform.position, maxRadius);
		foreach (Collider c in colliders) {

			// Filter out boats without rigidbody, or self
			if (c.rigidbody == null || c.gameObject == boat) {
				continue;
			}

			FactionComponent otherFactionComponent = c.gameObject.GetComponent<FactionComponent>();
			if (otherFactionComponent == null) {
				continue;
			}

			// Only affect enemies
			bool isFriendly = otherFactionComponent.playerIndex == factionComponent.playerIndex;
			// Enemies are counted only to test that there is at least one.
			enemyCountInRange += (!isFriendly) ? 1 : 0;
		}

		return enemyCountInRange > 0;
	}
}
