/*
 * Inspector-set data for one powerup: its display text, icon, available and activated times,
 * behavior, sound, turn limit, the conditions it needs and its replay trigger type.
 */
using UnityEngine;

/// <summary>
/// Defines a powerup.
/// </summary>
public class PowerupDefinition : MonoBehaviour {
	public enum TriggerType
	{
		OnAvailable,
		OnTurnStart
	}
	
	public string displayName;
	public string description;
	public Texture2D icon;
	public float availableTime = 5f;
	public float activatedTime = 3f;
	public PowerupBehavior behavior;
	public AudioClip activateSound;
	public int maxTurnsActive;
	public bool requiresStopOrFall;
	public bool passive;
	public bool requiresLaunch = true;
	public bool requiresStayStopped = true;
	public bool requiresBoatOnWater = true;
	public TriggerType triggerTypeReplay;
}
