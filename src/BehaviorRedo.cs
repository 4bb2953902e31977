using UnityEngine;

public class BehaviorRedo : PowerupBehavior {
	
	public ConsumableIndicator indicatorPrefab;

	/// <summary>
	/// Reruns on replay too, so the redo is reproduced when the turn is replayed.
	/// </summary>
	public override void StaticStartBehavior (Powerup powerup, bool isReplay) {
		TurnManager turnManager = powerup.TurnManager;

		// Allows turnManager to destroy boat without triggering OnBoatFinished and end turn
		turnManager.TriggerRedoTurn(powerup);
	}

	public override void ShowConsumableIndicator(Powerup powerup) {
		base.ShowConsumableIndicator(powerup);

		// Indicator is shown on newly spawned boat
		GameObject boat = TurnManager.instance.lastSpawnedBoat;
		if (boat != null) {
			CreateConsumableIndicator(indicatorPrefab.gameObject, powerup.Icon, boat, 3f);
			PlayPowerupVoice(powerup, boat);
		}
	}

	public override void StaticStopBehavior (Powerup powerup) {}

	public override string StaticPopulateServerData (Powerup powerup) {
		return string.Empty;
	}

	public override void StaticSyncToServerData (Powerup powerup, string data, bool shouldBeActive) {}

	public override bool WantActivateByAI (Powerup powerup) {
		TurnManager turnManager = powerup.TurnManager;
		BoatManager boatManager = turnManager.boatManager;

		// Not executed on initial launch
		GameObject boat = turnManager.lastSpawnedBoat;
		// No spawned boat yet means nothing to lose by redoing.
		if (boat == null) {
			return true;
		}

		// Easy to recover from a boat that did not earn points so use Redo
		ScoreComponent scoreComponent = boat.GetComponent<ScoreComponent>();
		if (scoreComponent.Score <= 0) {
			return true;
		}

		// Get total score delta and check score deltas of active boats are negative
		int scoreDeltaTotal = 0;
		// Sums DeltaScore over the current player's boats; a total of zero or below means the last
		// launch gained nothing overall.
		var activeBoats = (turnManager.IsPlayer1Turn) ? boatManager.P1Boats : boatManager.P2Boats;
		foreach (GameObject activeBoat in activeBoats) {
			scoreDeltaTotal += activeBoat.GetComponent<ScoreComponent>().DeltaScore;
		}

		// Use redo if none of the in-play boats scored positive
		return scoreDeltaTotal <= 0;
	}
}
