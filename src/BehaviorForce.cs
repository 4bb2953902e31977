/*
 * Pushes a boat each physics step for forceTime seconds, in a coroutine hosted by the boat's
 * FallDetect. It also sends an optional OnBehaviorForceStarted message to the boat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BehaviorForce : BehaviorBoatModifier {
	public ForceMode forceMode;
	public float force = 10f;
	public float forceTime = 1f;
	public bool useWorldForward = true;

	protected override void StaticApplyModifier (GameObject boat) {
		boat.GetComponent<FallDetect>().StartCoroutine(ApplyForce(boat.rigidbody));
		boat.SendMessage("OnBehaviorForceStarted", SendMessageOptions.DontRequireReceiver);
	}

	private IEnumerator ApplyForce (Rigidbody boatRB) {
		float time = 0f;
		while (time < forceTime) {
			yield return new WaitForFixedUpdate();
			// With useWorldForward the push goes along world -Z, whatever way the boat faces.
			Vector3 forward = useWorldForward ? -Vector3.forward: boatRB.transform.forward;
			// Scaling by mass gives the same acceleration for any boat mass.
			boatRB.AddForce(force * boatRB.mass * forward, forceMode);
			// Time advances one fixed step per loop: forceTime 1 with a 0.02 step applies the
			// force 50 times.
			time += Time.fixedDeltaTime;
		}
	}

	protected override void StaticUnapplyModifier (GameObject boat) {}

	protected override bool ShouldActivateForAIBoat (GameObject boat) {
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		// The AI uses this only on low scores (2 or less) and away from the sides (|x| up to 20).
		bool isNearEdge = Mathf.Abs(boat.transform.position.x) > 20f;
		return scoreComponent.Score <= 2 && !isNearEdge;
	}
}
