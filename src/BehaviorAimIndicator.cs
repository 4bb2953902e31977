/*
 * Passive powerup that overwrites the trajectory scale limits on the first ControlModeFire in the
 * boat's hierarchy; if there is none, nothing changes.
 */
using UnityEngine;

public class BehaviorAimIndicator : BehaviorPassive
{
	public float trajectoryScaleMin = 50;
	public float trajectoryScaleMax = 100;

	public override void StaticStartBehavior (Powerup powerup, bool isReplay)
	{
		GameObject boat = powerup.tempBoatPassive;
		ControlModeFire fire = boat.GetComponentInChildren<ControlModeFire>();
		if (fire != null)
		{
			fire.trajectoryScaleMin = this.trajectoryScaleMin;
			fire.trajectoryScaleMax = this.trajectoryScaleMax;
		}
	}
}
