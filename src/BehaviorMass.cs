/*
 * Passive powerup applied to the boat held in powerup.tempBoatPassive; it sets that boat's mass
 * and swaps in heavier collision particles and sound.
 */
using UnityEngine;

public class BehaviorMass : BehaviorPassive {

	public GameObject particlesCollide;
	public AudioClip soundCollide;
	public float mass = 1f;

	public override void StaticStartBehavior (Powerup powerup, bool isReplay) {
		GameObject boat = powerup.tempBoatPassive;
		boat.rigidbody.mass = this.mass;
		CollisionDetect cd = boat.GetComponent<CollisionDetect>();
		cd.collisionPS = particlesCollide;
		cd.collideSoundHeavyExtra = soundCollide;
	}
}
