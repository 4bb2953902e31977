/*
 * Tracks each boat modifier applied to this boat, without duplicates, so all can be stopped when
 * the boat returns to the object pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupBehaviorCache : MonoBehaviour {
	
	List<BehaviorBoatModifier> activeBehaviors = new List<BehaviorBoatModifier>();

	public void AddUnique(BehaviorBoatModifier behavior) {
		if (!activeBehaviors.Contains(behavior)) {
			activeBehaviors.Add(behavior);
		}
	}

	public void Remove(BehaviorBoatModifier behavior) {
		activeBehaviors.Remove(behavior);
	}
	
	public void ReturnedToObjectPool() {
		if (activeBehaviors.Count > 0) {
			// Loops over a copy, so changes to activeBehaviors during the stops, such as Remove
			// calls, can't break the loop.
			List<BehaviorBoatModifier> activeBehaviorsCopy = new List<BehaviorBoatModifier>(activeBehaviors);
			foreach (BehaviorBoatModifier behavior in activeBehaviorsCopy) {
				behavior.StopBehaviorForBoat(gameObject);
			}
			activeBehaviors.Clear();
		}
	}
}
