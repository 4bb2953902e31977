using UnityEngine;

/// <summary>
/// Passive effects start on each owner boat when spawned or placed, never stop, keep no saved data,
/// and are never chosen by the AI.
/// </summary>
public abstract class BehaviorPassive : PowerupBehavior {

	public override void StaticStopBehavior (Powerup powerup) {
		// Passive effect can't be stopped
	}

	public override string StaticPopulateServerData (Powerup powerup) {
		// No serialized data for passive effects
		return string.Empty;
	}

	public override void StaticSyncToServerData (Powerup powerup, string data, bool shouldBeActive) {
		// No serialized data for passive effects
	}

	public override bool WantActivateByAI (Powerup powerup) {
		// Can't be activated by AI
		return false;
	}
}
