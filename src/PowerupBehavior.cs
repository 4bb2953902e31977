/*
 * Abstract base for powerup effects: subclasses start, stop, serialize and restore their effect
 * and judge AI use, each given the Powerup. It also gives helpers to attach a pooled consumable
 * indicator to a boat, fade it out, and play the powerup voice.
 */
using UnityEngine;

public abstract class PowerupBehavior : MonoBehaviour {
	
	public abstract void StaticStartBehavior (Powerup powerup, bool isReplay);

	public virtual void ShowConsumableIndicator (Powerup powerup) {}

	protected bool CreateConsumableIndicator(GameObject indicatorPrefab, Texture2D tex, GameObject boat, float autoDestroyTime = -1f) {
		// Do not create if one already exists
		ConsumableIndicator consumableIndicator = boat.GetComponentInChildren<ConsumableIndicator>();
		// Returns true only when a new indicator is made; an existing indicator or a null prefab
		// gives false.
		if (consumableIndicator == null && indicatorPrefab != null) {
			GameObject indicatorObj = ObjectPool.Fetch(indicatorPrefab);
			consumableIndicator = indicatorObj.GetComponent<ConsumableIndicator>();
			consumableIndicator.SetupForBoat(boat, tex);

			// Destroy the indicator after the boat destroys
			if (autoDestroyTime > 0f) {
				// A time of zero or less leaves the indicator without auto-destroy.
				consumableIndicator.SetupForAutoDestroy(autoDestroyTime);
			}

			return true;
		}
		return false;
	}

	protected void ClearConsumableIndicator(GameObject boat) {
		ConsumableIndicator consumableIndicator = boat.GetComponentInChildren<ConsumableIndicator>();
		if (consumableIndicator != null) {
			consumableIndicator.FadeOutAndDestroy();
		}
	}

	public abstract void StaticStopBehavior (Powerup powerup);

	protected void PlayPowerupVoice(Powerup powerup, GameObject boat) {
		// The boat must have a VoiceComponent.
		VoiceComponent voiceComponent = boat.GetComponent<VoiceComponent>();
		voiceComponent.PlayPowerup(powerup.Definition);
	}

	public abstract string StaticPopulateServerData (Powerup powerup);

	public abstract void StaticSyncToServerData (Powerup powerup, string data, bool shouldBeActive);

	public abstract bool WantActivateByAI (Powerup powerup);
}
