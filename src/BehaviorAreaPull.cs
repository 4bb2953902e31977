/*
 * When applied, this modifier gives every other boat of the same player within the radius one
 * impulse toward the applying boat. Unapplying does nothing because the pull is a single impulse.
 * The AI uses it at a score of 3 or more, and only when a same-side boat has a lower score.
 */
using UnityEngine;
using System.Collections.Generic;

public class BehaviorAreaPull : BehaviorBoatModifier
{
	public float forceInner = 1;
	public float forceOuter = 20;
	public float radius = 20;

	protected override void StaticApplyModifier (GameObject boat)
	{
		List<GameObject> boats = this.GetAllFriendlyBoats(boat);

		foreach (GameObject go in boats)
		{
			if (go == boat) continue;

			Vector3 diff = go.transform.position - boat.transform.position;
			float dist = diff.magnitude;
			if (dist > this.radius) continue;

			float percent = Mathf.Clamp01(dist / this.radius);
			// Boats farther away are pulled harder: with the defaults, a boat 10 units away gets
			// percent 0.5 and force Lerp(1, 20, 0.5) = 10.5.
			float force = Mathf.Lerp(this.forceInner, this.forceOuter, percent);

			Rigidbody rb = go.rigidbody;
			// Multiplying by mass gives every boat the same change in velocity for a given force.
			rb.AddForce(-diff.normalized * force * rb.mass, ForceMode.Impulse);
		}
	}

	protected override void StaticUnapplyModifier (GameObject boat)
	{
	}

	protected override bool ShouldActivateForAIBoat (GameObject boat)
	{
		ScoreComponent score = boat.GetComponent<ScoreComponent>();
		if (score.Score < 3) return false;

		List<GameObject> boats = this.GetAllFriendlyBoats(boat);

		foreach (GameObject go in boats)
		{
			if (go == boat)
			{
				continue;
			}

			ScoreComponent otherScore = go.GetComponent<ScoreComponent>();
			if (otherScore.Score < score.Score)
			{
				// found boat behind this one, so activate powerup!
				return true;
			}
		}

		return false;
	}

	private List<GameObject> GetAllFriendlyBoats (GameObject boat)
	{
		BoatManager boatManager = TurnManager.instance.boatManager;
		FactionComponent faction = boat.GetComponent<FactionComponent>();
		// Player index 0 maps to P1Boats, and every other index maps to P2Boats.
		bool isPlayer1 = faction.playerIndex == 0;
		return isPlayer1 ? boatManager.P1Boats : boatManager.P2Boats;
	}
}
