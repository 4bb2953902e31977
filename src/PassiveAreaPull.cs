using UnityEngine;

/// <summary>
/// While this boat is the launched one and moving, nearby boats are dragged along its velocity,
/// more weakly near it and more strongly at the edge by default.
/// </summary>
public class PassiveAreaPull : PassiveAreaEffect {

	public float forceInner = 0f;
	public float forceOuter = 1f;
	public float velocityThreshold = 1f;

	protected override bool ShouldShowAreaEffect () {
		return ShouldApplyAreaEffect();
	}

	protected override bool ShouldApplyAreaEffect () {
		// Only active while the boat is moving, and this is the must recently launch boat
		return IsActiveBoat && thisRigidBody.velocity.sqrMagnitude > velocityThreshold * velocityThreshold;
	}

	protected override void ApplyAreaEffectToBoat (GameObject otherBoat) {
		base.ApplyAreaEffectToBoat(otherBoat);

		// Apply force with falloff
		Vector3 dir = otherBoat.transform.position - thisBoat.transform.position;
		float t = Mathf.Clamp01(dir.magnitude / radius);
		float effectForce = Mathf.Lerp(forceInner, forceOuter, t);
		otherBoat.rigidbody.AddForce(thisRigidBody.velocity * effectForce, ForceMode.Force);
	}
}
