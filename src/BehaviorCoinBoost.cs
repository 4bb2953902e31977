/*
 * Passive powerup with a boost amount; starting it changes nothing here.
 */
using UnityEngine;

public class BehaviorCoinBoost : BehaviorPassive {
	public float boostAmount = 2f;

	public override void StaticStartBehavior (Powerup powerup, bool isReplay) {
	}
}
