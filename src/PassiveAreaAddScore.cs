using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Gives BonusScore to boats in range, and takes it away once they leave.
/// </summary>
public class PassiveAreaAddScore : PassiveAreaEffect {

	public int scoreToAdd = 1;

	private List<GameObject> trackedBoats = new List<GameObject>();
	private List<GameObject> previouslyTrackedBoats = new List<GameObject>();
	
	protected override bool ShouldShowAreaEffect() {
		return ShouldApplyAreaEffect();
	}

	protected override bool ShouldApplyAreaEffect() {
		// Only active when not on launched boat
		return !IsActiveBoat;
	}

	protected override void ApplyAreaEffectToBoat (GameObject otherBoat) {
		base.ApplyAreaEffectToBoat (otherBoat);

		ScoreComponent scoreComponent = otherBoat.GetComponent<ScoreComponent>();
		// Assigned rather than added, so overlapping areas do not stack.
		scoreComponent.BonusScore = scoreToAdd;

		if (!trackedBoats.Contains(otherBoat)) {
			trackedBoats.Add(otherBoat);
		}
	}

	protected override void CheckArea ()
	{
		// Track the boats that had effect applied previously, in case they move outside the range
		previouslyTrackedBoats.Clear();
		previouslyTrackedBoats.AddRange(trackedBoats);
		trackedBoats.Clear();

		// Perform check for boats in range
		base.CheckArea ();

		// Disable effect for boats that were in the previous check but are no longer in range
		var boatsToRemoveEffect = previouslyTrackedBoats.Except(trackedBoats);
		foreach (GameObject boat in boatsToRemoveEffect) {
			ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
			scoreComponent.BonusScore = 0;
		}
	}
}
