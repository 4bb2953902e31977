/*
 * Grows a boat from unit scale to scale over scaleTime seconds, sets its mass and disables its
 * FakeBuoyancy child. Unapplying restores none of these.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BehaviorShipScale : BehaviorBoatModifier {
    public float scale = 2f;
    public float scaleTime = 0.5f;
	public float mass = 2f;

	protected override void StaticApplyModifier (GameObject boat) {
		boat.GetComponentInChildren<FakeBuoyancy>().enabled = false;
		boat.GetComponent<FallDetect>().StartCoroutine(SuperSizeIt(boat));

		boat.rigidbody.mass = this.mass;
	}

	private IEnumerator SuperSizeIt (GameObject boat) {
		float alpha = 0f;
		// Scale goes from 1 to scale over scaleTime seconds, and ends at full scale.
		while (alpha <= 1f) {
			boat.transform.localScale = Vector3.one * Mathf.Lerp(1f, scale, alpha);
			yield return null;
			alpha += Time.deltaTime / scaleTime;
		}
		// The last loop pass can stop just short of full size, so the final scale is set exactly.
		boat.transform.localScale = Vector3.one * scale;
	}

	protected override void StaticUnapplyModifier (GameObject boat) {
	}

	protected override bool ShouldActivateForAIBoat (GameObject boat) {
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		// The AI uses this only once this boat has a score of 3 or more.
		return scoreComponent.Score >= 3;
	}
}
