using UnityEngine;

/// <summary>
/// Slows the launched boat when it comes within range, by a force opposite to its velocity,
/// strongest near this boat by default.
/// </summary>
public class PassiveAreaSlow : PassiveAreaEffect {
	public float forceInner = 1f;
	public float forceOuter = 0f;
	public float velocityThreshold = 1f;

	protected override bool ShouldShowAreaEffect () {
		return ShouldApplyAreaEffect();
	}

	protected override bool ShouldApplyAreaEffect () {
		// Only active while the boat is in water
		return thisBoat.collider.isTrigger;
	}

	protected override void CheckArea ()
	{
		// Only the launched boat is affected, and not when it is this boat; between launches, or
		// after it stops, nothing happens.
		if (lastLaunchedBoat == null || IsActiveBoat) {
			return;
		}

		if (!ShouldApplyForBoat(lastLaunchedBoat)) {
			return;
		}

		ApplyAreaEffectToBoat(lastLaunchedBoat);
	}

	protected bool ShouldApplyForBoat(GameObject otherBoat) {
		FactionComponent otherFaction = otherBoat.GetComponent<FactionComponent>();
		bool otherBoatIsFriendly = otherFaction.playerIndex == thisFaction.playerIndex;
		bool shouldApplyToFriendly = applyTo == Relationship.Friendly;
		return otherBoatIsFriendly == shouldApplyToFriendly;
	}

	protected override void ApplyAreaEffectToBoat (GameObject otherBoat) {
		Vector3 dir = otherBoat.transform.position - thisBoat.transform.position;
		float distance = dir.magnitude;

		// Quit early if not within range
		if (distance > radius) {
			return;
		}

		base.ApplyAreaEffectToBoat(otherBoat);

		// Apply reverse force with falloff
		Rigidbody otherRigid = otherBoat.rigidbody;
		float t = Mathf.Clamp01(distance / radius);
		float effectForce = Mathf.Lerp(forceInner, forceOuter, t);
		// With forceInner 1 at distance 0, the force is minus the velocity; at the edge it is 0.
		otherRigid.AddForce(-otherRigid.velocity * effectForce, ForceMode.Force);
	}
}
