/*
 * Modifier that anchors a boat. Applying marks FallDetect as anchored and raises the rigidbody's
 * drag. Unapplying clears the flag, restores the drag from FallDetect's stored defaults and stops
 * the boat by zeroing its velocity. AI boats use it at a score of 3 or more.
 */
using UnityEngine;

public class BehaviorAnchor : BehaviorBoatModifier
{
	public float drag = 5;
	public float angularDrag = 5;

	protected override void StaticApplyModifier (GameObject boat)
	{
		FallDetect falldetect = boat.GetComponent<FallDetect>();
		falldetect.isAnchored = true;
		
		Rigidbody rb = boat.rigidbody;
		rb.drag = this.drag;
		rb.angularDrag = this.angularDrag;
	}

	protected override void StaticUnapplyModifier (GameObject boat)
	{
		Rigidbody rb = boat.rigidbody;
		FallDetect falldetect = boat.GetComponent<FallDetect>();
		falldetect.isAnchored = false;
		
		rb.drag = falldetect.defaultRBDrag;
		rb.angularDrag = falldetect.defaultRBAngularDrag;
		rb.velocity = Vector3.zero;
	}

	protected override bool ShouldActivateForAIBoat (GameObject boat)
	{
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		return scoreComponent.Score >= 3;
	}
}
