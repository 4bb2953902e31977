/*
 * Box trigger worth scoreValue points to ships inside; Start forces trigger mode.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]public class ScoreVolume : MonoBehaviour{
	// Properties
	public int scoreValue = 1;
	
	// Methods
	private void Start() { collider.isTrigger = true; }
} 
