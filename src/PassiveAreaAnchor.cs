using UnityEngine;

/// <summary>
/// Once a naturally anchored boat of the chosen side is in range, this boat is anchored too by
/// raising its drag, and it goes back to its defaults when none is left.
/// </summary>
public class PassiveAreaAnchor : PassiveAreaEffect {

	public float drag = 1f;
	public float angularDrag = 1f;
	private bool isTempAnchored;
	private bool foundAnchoredBoatInRange;

	protected override bool ShouldShowAreaEffect () {
		// The circle only shows on boats that are anchored themselves, the ones that give the
		// effect.
		return thisFallDetect.isAnchored;
	}

	protected override bool ShouldApplyAreaEffect () {
		// Only active when not on launched boat, and when not naturally anchored
		return !IsActiveBoat && !thisFallDetect.isAnchored;
	}

	protected override void CheckArea ()
	{
		// Reset flag
		foundAnchoredBoatInRange = false;
		
		base.CheckArea();

		// Unapply temporary anchoring when boats leave the range
		if (isTempAnchored && !foundAnchoredBoatInRange) {
			isTempAnchored = false;
			thisRigidBody.drag = thisFallDetect.defaultRBDrag;
			thisRigidBody.angularDrag = thisFallDetect.defaultRBAngularDrag;

			// Stop area indicator vfx
			thisAreaEffectIndicator.Hide();
		}
	}

	protected override void ApplyAreaEffectToBoat (GameObject otherBoat)
	{
		// Check if enemy boat has been naturally anchored
		FallDetect otherFallDetect = otherBoat.GetComponent<FallDetect>();
		if (otherFallDetect == null || !otherFallDetect.isAnchored) {
			return;
		}

		foundAnchoredBoatInRange = true;

		// Already has temp anchor effect
		if (isTempAnchored) {
			return;
		}

		isTempAnchored = true;
		thisRigidBody.drag = drag;
		thisRigidBody.angularDrag = angularDrag;

		// Show area effect indicator
		thisAreaEffectIndicator.Show(11.25f, areaEffectColor, -1f);
	}
}
