/*
 * Passive powerup that instantiates a prefab as a child of the boat at zero local offset and
 * rotation, unless a child already has the prefab's first MonoBehaviour type.
 */
using UnityEngine;

public class BehaviorAttachComponent : BehaviorPassive
{
	public GameObject prefabToAttach;

	public override void StaticStartBehavior (Powerup powerup, bool isReplay)
	{
		GameObject boat = powerup.tempBoatPassive;

		// attach visible of the pull component
		if (!this.HasPrefabAttached(boat, this.prefabToAttach))
		{
			GameObject go = Instantiate(this.prefabToAttach) as GameObject;
			go.transform.parent = boat.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
		}
	}

	private bool HasPrefabAttached (GameObject parent, GameObject prefab)
	{
		MonoBehaviour mb = prefab.GetComponent<MonoBehaviour>();
		// This overload skips inactive children, so an inactive copy already on the boat is not
		// found and a second copy would be added.
		Component c = parent.GetComponentInChildren(mb.GetType());
		return c != null;
	}
}
