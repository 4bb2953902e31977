using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for powers that change one boat: applies, shows an indicator and serializes the boat by id
/// so replays and the opponent's view find the same boat.
/// </summary>
public abstract class BehaviorBoatModifier : PowerupBehavior
{
	public ConsumableIndicator indicatorPrefab;
	public GameObject particlesApply;

	// apply to boat variables
	public bool applyImpulseWithParticles = true;

	// serialize server data
	public struct ServerData
	{
		public int boatId;
	}

	// user should implement!
	protected abstract void StaticApplyModifier (GameObject boat);
	protected abstract void StaticUnapplyModifier (GameObject boat);
	protected abstract bool ShouldActivateForAIBoat (GameObject boat);

	public override void StaticStartBehavior (Powerup powerup, bool isReplay)
	{
		TurnManager turnManager = powerup.TurnManager;
		GameObject boat = null;

		// Replays find the boat from stored data, since lastSpawnedBoat refers to the current
		// turn.
		if (isReplay)
		{
			string data = powerup.ReplayData.data;
			boat = this.GetBoatFromServerData(powerup, data, true);
		}
		else
		{
			boat = turnManager.lastSpawnedBoat;
		}

		if (boat != null)
		{
			this.StartBehaviorForBoat(powerup, boat, true);
		}
	}

	private void StartBehaviorForBoat (Powerup powerup, GameObject boat, bool playVoice)
	{
		// Stored so StaticStopBehavior and serialization can find the boat later.
		powerup.activatedBoat = boat;

		// apply modifier to boat
		this.StaticApplyModifier(boat);

		// display area indicator
		bool shown = this.CreateConsumableIndicator(this.indicatorPrefab.gameObject, powerup.Icon, boat, -1.0f);

		// cache powerup behavior for destroying later instead of searching
		boat.GetComponent<PowerupBehaviorCache>().AddUnique(this);

		// Particles and impulse run only if the indicator was actually shown.
		if (this.particlesApply != null && shown)
		{
			// attach particles
			Instantiate(this.particlesApply, boat.transform.position + this.particlesApply.transform.position, this.particlesApply.transform.rotation);

			if (this.applyImpulseWithParticles)
			{
				boat.GetComponentInChildren<FakeBuoyancy>().ApplyImpulse();
			}
		}

		if (playVoice)
		{
			// play powerup voice if we haven't yet this turn!
			this.PlayPowerupVoice(powerup, boat);
		}
	}

	public override void StaticStopBehavior (Powerup powerup)
	{
		// Without a boat there is nothing to undo; this logs and returns instead of throwing.
		if (powerup.activatedBoat == null)
		{
			Debug.LogError(string.Format("No activatedBoat set while trying to deactivate powerup ({0})!", powerup.SerializedName));
			return;
		}

		this.StopBehaviorForBoat(powerup.activatedBoat);
	}

	public void StopBehaviorForBoat (GameObject boat)
	{
		// remove behavior from cache
		boat.GetComponent<PowerupBehaviorCache>().Remove(this);

		this.StaticUnapplyModifier(boat);

		// destroy consumable indicator
		this.ClearConsumableIndicator(boat);
	}

	public override string StaticPopulateServerData (Powerup powerup)
	{
		// get boat id (use this to look up the boat when deserializing)
		
		int boatId = powerup.TurnManager.boatManager.GetBoatId(powerup.activatedBoat);
		// A negative id means the boat was not found; an empty string is stored instead of bad
		// data.
		if (boatId < 0)
		{
			Debug.LogError(string.Format("Invalid boat id ({0}) while trying to serialize powerup ({1})!", boatId, powerup.SerializedName));
			return string.Empty;
		}

		// populate/serialize data

		ServerData data;
		data.boatId = boatId;
		
		string json = JsonHelper.ToJson(data);
		return json;
	}

	// only sync to server data when activated for the opponent
	public override void StaticSyncToServerData (Powerup powerup, string data, bool shouldBeActive)
	{
		GameObject boat = this.GetBoatFromServerData(powerup, data, false);

		if (boat != null)
		{
			if (shouldBeActive)
			{
				// No voice when syncing from server data; only a local start plays it.
				this.StartBehaviorForBoat(powerup, boat, false);
			}
			else
			{
				this.StopBehaviorForBoat(boat);
			}
		}
	}

	private GameObject GetBoatFromServerData (Powerup powerup, string data, bool treatMissingAsError)
	{
		ServerData serverData = JsonHelper.ToObject<ServerData>(data);

		GameObject boat = powerup.TurnManager.boatManager.GetBoatById(serverData.boatId);

		// boat has already blown up, so no need to update. returning null here
		// bails out of SyncToServerData and prevents an error below.
		if (boat != null && !boat.activeInHierarchy)
		{
			return null;
		}

		if (boat == null)
		{
			string msg = string.Format("Invalid boat id ({0}) while trying to apply powerup modifier ({1})!", serverData.boatId, this.GetType());
			// Missing boats are errors in replay and only warnings when syncing.
			if (treatMissingAsError)
			{
				Debug.LogError(msg);
			}
			else
			{
				Debug.LogWarning(msg);
			}
		}

		return boat;
	}

	public override bool WantActivateByAI (Powerup powerup)
	{
		// AI decides for the boat it just spawned.
		GameObject boat = powerup.TurnManager.lastSpawnedBoat;
		return this.ShouldActivateForAIBoat(boat);
	}
}
