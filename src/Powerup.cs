using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Per-player state of one powerup over a round; status runs Unavailable, Available, Activating,
/// Activated, ActivatedDisabled.
/// </summary>
public class Powerup {
	
	public enum Status {
		Disabled,
		Unavailable,
		Available,
		Activating,
		Activated,
		ActivatedDisabled, // Would-be Activated, but got disabled by maxTurnsActive
	}

	public class ServerData {
		public string name;
		public string data;
	}

	public GameObject activatedBoat;
	public GameObject tempBoatPassive;

	private TurnManager turnManager;
	private PowerupDefinition definition;

	private float availableTimer;
	private float activatedTimer;
	private int activatedTurnIndex = -1;

	private ServerData replayServerData;
	private string cachedServerData;
	
	private bool countedDownAvailableTimerThisTurn;

	public Powerup (TurnManager turnManager, PowerupDefinition definition, int playerIndex) {
		this.turnManager = turnManager;
		this.definition = definition;
		this.playerIndex = playerIndex;
		this.status = Status.Disabled;
	}

	public Status status {get; private set;}
	public int playerIndex {get; private set;}

	public PowerupManager PowerupManager {
		get { return turnManager.powerupManager; }
	}

	public TurnManager TurnManager {
		get { return turnManager; }
	}

	public ServerData ReplayData {
		get { return replayServerData; }
	}

	public bool IsEnabled {
		// Uses enum order: every value after Disabled counts as enabled.
		get { return status > Status.Disabled; }
	}

	public bool IsAvailable {
		get { return status == Status.Available; }
	}

	public bool WasActivated {
		// Activating, Activated and ActivatedDisabled all count as used.
		get { return status >= Status.Activating; }
	}

	public bool UsedThisRound {
		get { return activatedTurnIndex >= 0; }
	}

	public float NormalizedAvailableTimeLeft {
		// 1 when the window opens, 0 at the end; with availableTime 0 the result is not a finite
		// number.
		get { return availableTimer / definition.availableTime; }
	}
		
	public PowerupDefinition Definition {
		get { return definition; }
	}
		
	public string Name {
		get { return definition.displayName; }
	}
	
	public string SerializedName {
		get { return definition.name; }
	}

	public Texture2D Icon {
		get { return definition.icon; }
	}

	public PowerupBehavior Behavior {
		get { return definition.behavior; }
	}

	public void Activate(bool isReplay) {
		// Only run behavior when available
		if (!IsAvailable) {
			return;
		}

		// Set before the behavior starts, so UsedThisRound is already true in its callbacks and
		// CountdownAvailableTimer stops.
		activatedTurnIndex = turnManager.turnIndex;

		definition.behavior.StaticStartBehavior(this, isReplay);

		this.PowerupManager.PowerupActivated(this);

		status = Status.Activating;
		activatedTimer = definition.activatedTime;
		this.PowerupManager.StartCoroutine(CountdownActivatingTimer());

		// Notify other classes that a powerup was activated
		Notification notify = new Notification(NotificationType.OnPowerupActivated, this);
		NotificationCenter.PostNotification(notify);
	}

	private void Deactivate() {
		definition.behavior.StaticStopBehavior(this);
		this.PowerupManager.PowerupDeactivated(this);
		status = Status.ActivatedDisabled;
	}

	public void Reset() {
		activatedBoat = null;
		activatedTurnIndex = -1;
		countedDownAvailableTimerThisTurn = false;
		status = Status.Unavailable;

		cachedServerData = string.Empty;
		ResetReplayData();
	}

	public void UpdateState() {
		if (status == Status.Unavailable && CheckAvailable()) {
			// During replay the player is not asked; it fires only if the saved trigger is
			// OnAvailable.
			if (replayServerData != null) {
				CheckTriggerReplay(PowerupDefinition.TriggerType.OnAvailable);
			} else if (this.TurnManager.IsActivePlayerAI) {

				// Passive effects are never set to available, they are passive
				// Only activate if AI behavior determines it worthwhile to do so
				if (!definition.passive && definition.behavior.WantActivateByAI(this)) {
					// Set to be available and then immediately trigger to activate
					status = Status.Available;
					Activate(false);
				}

			} else {
				status = Status.Available;
				availableTimer = definition.availableTime;
				this.PowerupManager.StartCoroutine(CountdownAvailableTimer());

				// Notify other classes that a powerup became available
				Notification notify = new Notification(NotificationType.OnPowerupBecameAvailable, this);
				NotificationCenter.PostNotification(notify);
			}
		}
	}

	private bool CheckAvailable() {
		// Passive effects aren't available; they are always active
		if (definition.passive) {
			return false;
		}

		// At most one powerup per turn, and each one at most once per round; a window that ran out
		// is not offered again this turn.
		if (UsedThisRound ||
			this.PowerupManager.HasActivatedPowerupThisTurn ||
			this.PowerupManager.skippedPowerupThisTurn ||
			countedDownAvailableTimerThisTurn) {
			return false;
		}

		// Note: Allow activating next turn if the launch was what ended turn
		if (turnManager.turnFinished || playerIndex != turnManager.ActivePlayer) {
			return false;
		}

		// Always needs replay data to restore state
		if (turnManager.isDoingReplay && replayServerData == null) {
			return false;
		}

		if (definition.requiresLaunch && !turnManager.hasLaunched) {
			return false;
		}
			
		GameObject boat = turnManager.lastSpawnedBoat;
		if (boat == null) {
			return false;
		}

		StopDetect stopDetect = boat.GetComponent<StopDetect>();
		if (definition.requiresStayStopped && !stopDetect.IsStopped) {
			return false;
		}

		FallDetect fallDetect = boat.GetComponent<FallDetect>();
		if (definition.requiresBoatOnWater && fallDetect.HasTriggeredFall) {
			return false;
		}

		// If stopping is trigger for activation, make sure it was from a stop and not from falling
		if (definition.requiresStopOrFall && !stopDetect.HasStoppedSinceLaunch && !fallDetect.HasTriggeredFall) {
			return false;
		}

		// In tutorial, can't launch until there's at least 1 point
		if (Game.IsTutorial) {
			ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
			if (scoreComponent.Score < 1) {
				return false;
			}
		}

		return true;
	}

	private IEnumerator CountdownAvailableTimer () {
		while (availableTimer > 0f && !UsedThisRound) {
			if (!Game.Paused) {
				availableTimer -= Time.deltaTime;
				// Availability is checked again each frame, so the window ends at once if a
				// condition stops holding.
				if (!CheckAvailable()) {
					break;
				}
			}
			yield return null;
		}
		availableTimer = 0f;

		if (this.status == Status.Available) {
			status = Status.Unavailable;
		}

		// Set even when the timer broke early, so CheckAvailable rejects it for the rest of the
		// turn.
		countedDownAvailableTimerThisTurn = true;

		// Post notification only if the powerup had a chance to appear
		Notification notify = new Notification(NotificationType.OnPowerupBecameUnavailable, this);
		NotificationCenter.PostNotification(notify);
	}

	private IEnumerator CountdownActivatingTimer () {
		while (activatedTimer > 0f) {
			activatedTimer -= Time.deltaTime;
			yield return null;
		}
		activatedTimer = 0f;

		// Only after activatedTime runs out does status become Activated, which TurnFinished and
		// OnBoatSpawnedOrPlaced need.
		status = Status.Activated;

		this.PowerupManager.PowerupActivatingFinished(this);
	}

	public string PopulateServerData() {
		ServerData serverData = new ServerData();

		serverData.name = SerializedName;
		serverData.data = definition.behavior.StaticPopulateServerData(this);
		// Cached so later-placed boats can get the same state by sync.
		cachedServerData = serverData.data;

		return JsonHelper.ToJson(serverData);
	}

	public static ServerData ParseServerData(string json) {
		return JsonHelper.ToObject<ServerData>(json);
	}

	public void SetupForReplayFromServerData(TurnData turnData, ServerData serverData) {
		replayServerData = serverData;
		cachedServerData = serverData.data;
	}

	public void OnBoatSpawnedOrPlaced(GameObject boat) {
		// Only care about boats spawned by owner of powerup
		FactionComponent faction = boat.GetComponent<FactionComponent>();
		if (faction.playerIndex != playerIndex) {
			return;
		}

		// Passive powerups stay always active and are applied on the boat temporarily
		if (definition.passive) {
			// tempBoatPassive is set only for the duration of the call.
			tempBoatPassive = boat;
			bool isReplay = replayServerData != null;
			definition.behavior.StaticStartBehavior(this, isReplay);
			tempBoatPassive = null;
		} else if (status == Status.Activated) {
			definition.behavior.StaticSyncToServerData(this, cachedServerData, true);
		}
	}

	public void TurnStarted() {
		countedDownAvailableTimerThisTurn = false;

		// Do from replay data at end
		if (replayServerData != null) {
			CheckTriggerReplay(PowerupDefinition.TriggerType.OnTurnStart);
		}
	}

	public void TurnFinished() {
		if (status == Status.Activated && definition.maxTurnsActive >= 0) {
			// The turn of activation counts as 1: used on turn 4 with maxTurnsActive 2, at the end
			// of turn 5 that is 2, and at the end of turn 6 it is 3 and it turns off. A negative
			// max means no limit.
			int turnsActive = turnManager.turnIndex - activatedTurnIndex + 1;
			if (turnsActive > definition.maxTurnsActive) {
				Deactivate();
			}
		}

		// Make sure not to activate when turn reset
		ResetReplayData();
	}

	private void ResetReplayData () {
		// Cleared at turn end so a replay never fires twice or into a new turn.
		replayServerData = null;
	}

	private void CheckTriggerReplay(PowerupDefinition.TriggerType triggerType) {
		if (triggerType == definition.triggerTypeReplay) {
			TriggerFromReplayData();
		}
	}

	private void TriggerFromReplayData () {
		// Force available to activate in play mode
		status = Status.Available;
		Activate(true);
	}
		
	public void SyncToServerData(ServerData serverData, TurnData turnData, bool finishingTurn) {
		// Restores state from saved data without starting the behavior through Activate.
		activatedTurnIndex = turnData.index;
		status = Status.Activated;
		if (definition.maxTurnsActive >= 0) {
			// No +1 here, unlike TurnFinished; finishingTurn adds it back for the check at turn
			// end.
			int turnsActive = turnManager.turnIndex - activatedTurnIndex;

			// Ugly, but for when during the turn finishing determine whether was going to be disabled next turn
			if (finishingTurn) {
				turnsActive++;
			}

			if (turnsActive > definition.maxTurnsActive) {
				status = Status.ActivatedDisabled;
			}
		}

		// Disabled powerups are still synced, with shouldBeActive false, so the behavior can
		// remove its effect.
		bool shouldBeActive = status == Status.Activated;
		definition.behavior.StaticSyncToServerData(this, serverData.data, shouldBeActive);

		this.cachedServerData = serverData.data;
	}
}
