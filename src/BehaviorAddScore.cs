/*
 * Powerup modifier that sets a boat's bonus score and attaches one visual child, then undoes both
 * when it is removed. Applying sets BonusScore and instantiates the prefab under the boat, but
 * only if no child already has the prefab's script type. Unapplying sets the bonus back to zero
 * and destroys the first matching child. AI boats use it once their score reaches 3.
 */
using UnityEngine;

public class BehaviorAddScore : BehaviorBoatModifier
{
	public GameObject prefabToAttach;
	public int scoreToAdd = 1;

	protected override void StaticApplyModifier (GameObject boat)
	{
		// apply modifier: this is a change of data, rather than code behavior
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		// This assigns the value instead of adding to it, so applying twice still leaves the bonus
		// at scoreToAdd.
		scoreComponent.BonusScore = this.scoreToAdd;

		// attach visual component, only a single instance in the hierarchy
		if (GetAttachedPrefab(boat, this.prefabToAttach) == null)
		{
			GameObject go = Instantiate(this.prefabToAttach) as GameObject;
			go.transform.parent = boat.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
	}

	protected override void StaticUnapplyModifier (GameObject boat)
	{
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		scoreComponent.BonusScore = 0;

		// remove visual component
		Component attached = GetAttachedPrefab(boat, this.prefabToAttach);
		if (attached != null)
		{
			Object.Destroy(attached.gameObject);
		}
	}

	protected override bool ShouldActivateForAIBoat (GameObject boat)
	{
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		return scoreComponent.Score >= 3;
	}

	/// <summary>
	/// Matches on the type of the first MonoBehaviour on the prefab and searches the boat and its
	/// children, inactive ones included; it returns the first match or null.
	/// </summary>
	private Component GetAttachedPrefab (GameObject parent, GameObject prefab)
	{
		MonoBehaviour mb = prefab.GetComponent<MonoBehaviour>();
		Component[] attachedComponents = parent.GetComponentsInChildren(mb.GetType(), true);
		if (attachedComponents != null && attachedComponents.Length > 0)
		{
			return attachedComponents[0];
		}

		return null;
	}
}
