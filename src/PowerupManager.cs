/*
 * Builds both players' powerups for a match and keeps them in step with game events. On game start
 * it turns each player's faction passive, faction powerup and selected powerup into Powerup
 * objects and binds each one to a free HUD button for that player. Notification handlers then pass
 * turn, boat and launch events to every powerup. For online games it replays or re-syncs powerup
 * state from each turn's stored data, and it writes the powerup activated this turn into outgoing
 * turn data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The manager of powerups.
/// Responsible for connecting powerup inventory to this match's available powerups
/// Responsible for updating available powerups UI with this match's available powerups
/// </summary>
public class PowerupManager : MonoBehaviour
{
	/// <summary>
	/// Holds both players' powerups in creation order, player 1 (index 0) first; each Powerup
	/// carries its own playerIndex.
	/// </summary>
	private List<Powerup> allPowerups = new List<Powerup>();

	/// <summary>
	/// A button belongs to player index 0 when its player1 flag is set, and it counts as free while
	/// its Powerup is null.
	/// </summary>
	public List<PowerupButton> allButtons = new List<PowerupButton>();
	public List<Transform> availablePositions = new List<Transform>(); // on the HUD - where the player can tap powerups to activate
	public Transform availablePositionCentered;
	
	private TurnManager turnManager;
		
	private Powerup powerupActivatedThisTurn;
	
	/// <summary>
	/// Cleared at each turn start, on reset and on rebuild.
	/// </summary>
	public bool skippedPowerupThisTurn;
	
	/// <summary>
	/// True while any powerup of either player is Available or Activating; with no powerups it is
	/// false.
	/// </summary>
	public bool ShouldWaitToFinishTurn
	{
		get
		{
			foreach (Powerup powerup in allPowerups)
			{
				if (powerup.status == Powerup.Status.Available || powerup.status == Powerup.Status.Activating)
				{
					return true;
				}
			}
			
			return false;
		}
	}

    /// <summary>
    /// Set by PowerupActivated and kept through a redo turn, since OnTurnStarted clears it only on
    /// a non-redo turn.
    /// </summary>
    public bool HasActivatedPowerupThisTurn
    {
        get
        {
            return powerupActivatedThisTurn != null;
        }
    }
	
	private void Awake()
	{
		// Every handler added here is removed in OnDestroy; the four events below all just refresh
		// powerup states.
		NotificationCenter.AddListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.AddListener(OnTurnFinished, NotificationType.OnTurnFinished);
		NotificationCenter.AddListener(OnTurnStarted, NotificationType.OnTurnStarted);
		NotificationCenter.AddListener(OnRoundOver, NotificationType.OnRoundOver);
		NotificationCenter.AddListener(OnResetGameState, NotificationType.OnResetGameState);
		NotificationCenter.AddListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
		NotificationCenter.AddListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
		NotificationCenter.AddListener(OnGameUpdated, NotificationType.OnGameUpdated);

		NotificationCenter.AddListener(UpdatePowerups, NotificationType.OnBoatLaunch);
		NotificationCenter.AddListener(UpdatePowerups, NotificationType.OnLaunchedBoatStopped);
		NotificationCenter.AddListener(UpdatePowerups, NotificationType.OnAnchor);
		NotificationCenter.AddListener(UpdatePowerups, NotificationType.OnFall);
	}

	private void OnDestroy()
	{
		// Must mirror Awake pair for pair, or a handler stays registered for a destroyed manager.
		NotificationCenter.RemoveListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.RemoveListener(OnTurnFinished, NotificationType.OnTurnFinished);
		NotificationCenter.RemoveListener(OnTurnStarted, NotificationType.OnTurnStarted);
		NotificationCenter.RemoveListener(OnRoundOver, NotificationType.OnRoundOver);
		NotificationCenter.RemoveListener(OnResetGameState, NotificationType.OnResetGameState);
		NotificationCenter.RemoveListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
		NotificationCenter.RemoveListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
		NotificationCenter.RemoveListener(OnGameUpdated, NotificationType.OnGameUpdated);

		NotificationCenter.RemoveListener(UpdatePowerups, NotificationType.OnBoatLaunch);
		NotificationCenter.RemoveListener(UpdatePowerups, NotificationType.OnLaunchedBoatStopped);
		NotificationCenter.RemoveListener(UpdatePowerups, NotificationType.OnAnchor);
		NotificationCenter.RemoveListener(UpdatePowerups, NotificationType.OnFall);
	}

	private void Start () {
	}
	
	/// <summary>
	/// Keeps the current powerup objects and only resets them, unlike RecreatePowerups.
	/// </summary>
	private void OnResetGameState(Notification notify)
	{
		this.powerupActivatedThisTurn = null;
		this.skippedPowerupThisTurn = false;
		this.ResetAllPowerups();
	}
	
	private void OnStartGame(Notification notify)
	{
		// turnManager has to be set before RecreatePowerups, because each new Powerup is built
		// with it.
		this.turnManager = TurnManager.instance;
		this.turnManager.powerupManager = this;

		this.RecreatePowerups();
	}
	
	private void RecreatePowerups()
	{
		// Buttons are reset before reassignment; FindAvailableButton only hands out buttons whose
		// Powerup is null.
		foreach (PowerupButton button in allButtons)
		{
			button.Reset();
		}

		this.powerupActivatedThisTurn = null;
		this.skippedPowerupThisTurn = false;
		this.ResetAllPowerups();
		
		allPowerups.Clear();

		List<PowerupDefinition> player1Powerups = new List<PowerupDefinition>();
		List<PowerupDefinition> player2Powerups = new List<PowerupDefinition>();
		
		// add the passive powerup first - prioritize having the passive ability in CreatePowerup function
		player1Powerups.Add(Game.Faction1.faction.powerupPassive);
		
		// add faction powerups (these are always first)
		player1Powerups.Add(Game.Faction1.faction.powerup);
		
		// Player 2 gets faction powerups only for a known faction, so with no faction or an
		// unknown one they have at most the selected powerup.
		Faction faction2 = Game.Faction2.faction;
		if(faction2 != null && !faction2.IsUnknownFaction)
		{	
			// add the passive powerup first - prioritize having the passive ability in CreatePowerup function
			player2Powerups.Add(faction2.powerupPassive);
			
			// add faction powerups (these are always first)
			player2Powerups.Add(faction2.powerup);
		}
		
		// add selected powerups
		if (Game.CurrentSettings.powerup1 != null)
		{
			player1Powerups.Add(Game.CurrentSettings.powerup1);
		}
		
		if (Game.CurrentSettings.powerup2 != null)
		{
			player2Powerups.Add(Game.CurrentSettings.powerup2);
		}
		
		// Each definition takes the next free button of that player in allButtons order, so player
		// 1 with a selected powerup uses three buttons.
		this.CreatePowerups(player1Powerups, 0);
		this.CreatePowerups(player2Powerups, 1);

		this.ResetAllPowerups();
	}
	
	/// <summary>
	/// Rebuilds only when player 2's powerup count differs from what faction 2 and settings call
	/// for, as RecreatePowerups counts them: a known faction's passive and faction powerups plus a
	/// selected one give 3.
	/// </summary>
	private void OnGameUpdated(Notification notify)
	{
		List<Powerup> powerups = this.allPowerups.FindAll(powerup => (powerup.playerIndex == 1));
		
		int player2PowerupCount = powerups.Count;
		
		Faction faction2 = Game.Faction2.faction;
		// Example: a known faction 2 with no selected powerup expects 2, and if player 2 still
		// holds 3 from an earlier setting, both players' powerups are rebuilt.
		int expectedPlayer2PowerupCount = (faction2 != null && !faction2.IsUnknownFaction) ? 2 : 0;
		expectedPlayer2PowerupCount += Game.CurrentSettings.powerup2 != null ? 1 : 0;

		if (player2PowerupCount != expectedPlayer2PowerupCount)
		{
			this.RecreatePowerups();
		}
	}
	
	public void OnTurnStarted(Notification notify)
	{
		this.skippedPowerupThisTurn = false;
		
		// non-redo turn - reset powerup activated this turn
		if (this.turnManager.IsRedoTurn == false)
		{
			this.powerupActivatedThisTurn = null;
		}
		
		// In an online replay, the powerup used on the replayed turn is primed from that turn's
		// data before the TurnStarted calls below.
		if (Game.IsOnlineGame && this.turnManager.isDoingReplay)
		{
			int turnIndex = this.turnManager.replayTurnIndex;
			TurnData turnData = Game.OnlineGameInstance.GetTurn(turnIndex);	
			
			if (String.IsNullOrEmpty(turnData.powerupData) == false)
			{
				Debug.Log("starting powerup replay for turn " + turnManager.replayTurnIndex + " with data: " + turnData.powerupData);
				// ShouldBePlayer1Turn maps the replayed turn index to player index 0 or 1, which
				// picks the player whose powerup is matched.
				int playerIndex = TurnManager.ShouldBePlayer1Turn(turnIndex) ? 0 : 1;
				
				Powerup.ServerData powerupData = Powerup.ParseServerData(turnData.powerupData);				
				Powerup powerup = this.GetPowerupForServerData(powerupData, playerIndex);
				if (powerup == null)
				{
					Debug.LogError("Powerup not found when trying to setup for replay!");
				}
				else
				{
					powerup.SetupForReplayFromServerData(turnData, powerupData);
				}
			}
		}
		
		foreach (Powerup powerup in this.allPowerups)
		{
			powerup.TurnStarted();
		}
		
		// States are refreshed only after every powerup has seen the turn start.
		this.UpdateAllPowerups();
	}
	
	/// <summary>
	/// Returns the first powerup with the same serialized name for that player, or null; the name
	/// alone can match powerups of both players.
	/// </summary>
	private Powerup GetPowerupForServerData(Powerup.ServerData powerupData, int playerIndex)
	{
		foreach (Powerup powerup in allPowerups)
		{
			if (powerup.SerializedName == powerupData.name && powerup.playerIndex == playerIndex)
			{
				return powerup;
			}
		}
		return null;
	}
	
	public void OnTurnFinished(Notification notify)
	{
		foreach (Powerup powerup in this.allPowerups)
		{
			powerup.TurnFinished();
		}
		
		this.UpdateAllPowerups();
	}
	
	public void OnRoundOver(Notification notify)
	{
		this.ResetAllPowerups();
	}

	/// <summary>
	/// Spawning also refreshes states, while placing only informs the powerups.
	/// </summary>
	public void OnBoatSpawn(Notification notify)
	{
		this.NotifyBoatSpawned(notify);
		this.UpdateAllPowerups();
	}
	
	public void OnBoatPlaced(Notification notify)
	{
		this.NotifyBoatSpawned(notify);
	}

	private void NotifyBoatSpawned(Notification notify)
	{
		// userInfo is read as a GameObject; anything else arrives as null in
		// OnBoatSpawnedOrPlaced.
		GameObject boat = notify.userInfo as GameObject;

		foreach (Powerup powerup in this.allPowerups)
		{
			powerup.OnBoatSpawnedOrPlaced(boat);
		}
	}

	/// <summary>
	/// A powerup joins allPowerups even when no button is free, so it still gets turn events but
	/// has no HUD button.
	/// </summary>
	private void CreatePowerups(List<PowerupDefinition> definitions, int playerIndex)
	{
		foreach (PowerupDefinition definition in definitions)
		{
			Powerup powerup = new Powerup(this.turnManager, definition, playerIndex);
			
			this.allPowerups.Add(powerup);
			
			PowerupButton button = this.FindAvailableButton(playerIndex);
			if (button != null)
			{
				button.Powerup = powerup;
			}
			else
			{
				Debug.LogError("Trying to assign powerup to button, but none available!");
			}
		}
	}
	
	private PowerupButton FindAvailableButton(int playerIndex)
	{
		foreach (PowerupButton button in allButtons)
		{
			int buttonPlayerIndex = button.player1 == true ? 0 : 1;
			
			if (buttonPlayerIndex == playerIndex && button.Powerup == null)
			{
				return button;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// With zero or one powerup available, the centered slot is used; otherwise the request indexes
	/// availablePositions, e.g. 3 available and request 2 gives availablePositions[2], so the
	/// request must stay below its count.
	/// </summary>
	public Transform GetAvailablePosition(int availablePositionRequest)
	{
		int numAvail = GetNumPowerupsAvailable();
		if (numAvail <= 1)
		{
			return availablePositionCentered;
		}
		
		return availablePositions[availablePositionRequest];
	}

	private int GetNumPowerupsAvailable()
	{
		int numPowerupsAvailable = 0;

		foreach (Powerup powerup in this.allPowerups)
		{
			if (powerup.IsAvailable)
			{
				numPowerupsAvailable++;
			}
		}

		return numPowerupsAvailable;
	}

	public void UpdatePowerups(Notification notify)
	{
		this.UpdateAllPowerups();
	}

	private void UpdateAllPowerups()
	{
		foreach (Powerup powerup in this.allPowerups)
		{
			powerup.UpdateState();
		}
	}

	/// <summary>
	/// A later activation in the same turn replaces the earlier one, and this is the one
	/// PopulateTurnData serializes.
	/// </summary>
	public void PowerupActivated(Powerup powerup)
	{
		this.powerupActivatedThisTurn = powerup;
	}

	public void PowerupActivatingFinished(Powerup powerup)
	{
	}

	public void PowerupDeactivated(Powerup powerup)
	{
	}

	private void ResetAllPowerups()
	{
		foreach (Powerup powerup in this.allPowerups)
		{
			powerup.Reset();
		}
	}

	/// <summary>
	/// Fixes powerup state based on latest state from the server
	/// </summary>
	public void SyncToOnlineGameState()
	{
		// Applies stored powerup data for earlier turns of the current round, from the first
		// parsed turn up to but not including the current turn index.
		ServerGameInstance serverGameInstance = Game.OnlineGameInstance;
		
		int round = this.turnManager.round;
		int end = this.turnManager.turnIndex;
		int start = serverGameInstance.FirstParsedTurn;
		for(int turnIndex = start; turnIndex < end; turnIndex++)
		{
			// Round is found by integer division: if MAX_TURNS_PER_ROUND were 6, turn 13 would
			// fall in round 2 and be skipped unless round is 2.
			int thisTurnsRound = turnIndex / TurnManager.MAX_TURNS_PER_ROUND;
			if (thisTurnsRound != round)
			{
				continue;
			}
			
			TurnData turnData = serverGameInstance.GetTurn(turnIndex);
			if (turnData == null)
			{
				continue;
			}
			
            if (string.IsNullOrEmpty(turnData.powerupData) == false)
            {
				int playerIndex = TurnManager.ShouldBePlayer1Turn(turnIndex) ? 0 : 1;
				// finishingTurn is false here, unlike FinishReplayedTurn, which passes true.
				SyncPowerupToTurnState(playerIndex, turnData, false);
			}
		}
	}
	
	public void FinishReplayedTurn(TurnData turnData)
	{
		if(string.IsNullOrEmpty(turnData.powerupData))
		{
			return;
		}
			
       	// The player comes from replayTurnIndex, not from the passed turn data.
       	int playerIndex = TurnManager.ShouldBePlayer1Turn(turnManager.replayTurnIndex) ? 0 : 1;
		SyncPowerupToTurnState(playerIndex, turnData, true);
	}
	
	private void SyncPowerupToTurnState(int playerIndex, TurnData turnData, bool finishingTurn)
	{		
		Powerup.ServerData powerupData = Powerup.ParseServerData(turnData.powerupData);
		
		Powerup powerup = GetPowerupForServerData(powerupData, playerIndex);
		// Data naming a powerup this player lacks is dropped without a log, unlike the replay
		// setup in OnTurnStarted.
		if (powerup != null)
		{
			powerup.SyncToServerData(powerupData, turnData, finishingTurn);
		}
	}

	public void PopulateTurnData(TurnData turnData)
	{
		// When nothing was activated this turn, turnData.powerupData is left unchanged.
		if (this.powerupActivatedThisTurn != null)
		{
			string powerupData = this.powerupActivatedThisTurn.PopulateServerData();			
			turnData.powerupData = powerupData;
		}
	}
}
