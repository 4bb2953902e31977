/*
 * Makes a boat intangible: its collider is disabled and made a trigger, and its velocity is
 * zeroed. If the boat still uses its default material, matSwap replaces it and fades. Unapplying
 * turns the collider back on and restores the default material.
 */
using UnityEngine;
using System.Collections;

public class BehaviorInvis : BehaviorBoatModifier {
	public Material matSwap;
	public float fadeAlpha;

	protected override void StaticApplyModifier (GameObject boat) {
		boat.collider.enabled = false;
		boat.collider.isTrigger = true;

		FactionComponent factionComponent = boat.GetComponent<FactionComponent>();
		if (factionComponent.UsingDefaultMaterial) {
			Material newMat = factionComponent.OverrideMaterial(matSwap);
			// The fade only runs when the default material was in use, so a boat that already has
			// an override keeps it.
			factionComponent.StartCoroutine(FadeOut(newMat));
		}

		boat.rigidbody.velocity = Vector3.zero;
	}

	protected override void StaticUnapplyModifier (GameObject boat) {
		boat.collider.enabled = true;
		boat.collider.isTrigger = false;

		FactionComponent factionComponent = boat.GetComponent<FactionComponent>();
		factionComponent.ApplyDefaultMaterial();
	}

	protected override bool ShouldActivateForAIBoat (GameObject boat) {
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		// The AI goes invisible only once this boat has a score of 3 or more.
		return scoreComponent.Score >= 3;
	}

	private IEnumerator FadeOut (Material mat) {
		Color color = mat.color;
		// alpha rises at half the frame time, so the fade takes about 2 seconds, taking the
		// colour's alpha from 1 to fadeAlpha.
		float alpha = 0f;
		while (alpha < 1f) {
			color.a = Mathf.Lerp(1f, fadeAlpha, alpha);
			mat.color = color;
			yield return null;
			alpha += (Time.deltaTime) * 0.5f;
		}
	}
}
