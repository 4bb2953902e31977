// The captain and ship choice before a match.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Asks one player at a time for a captain and ship, then hands the settings to the power page.
/// Player 1 picks first; when faction1 is already set (pass-and-play after player 1, or an online
/// game being accepted) the pick is faction2. The flow reports to its callback once: finished by
/// the power page, or canceled when the player backs out or leaves the page another way.
/// </summary>
public class FactionSelectPage : MonoBehaviour
{
	// The captains and ships lists of this page.
	public FactionSelectList factionSelectList;
	// The page that picks the power after the ship.
	public PowerupSelectPage powerupSelectPage;
	// Shows whose choice it is.
	public UILabel playerName;
	// Optional: greyed out while the selection is locked.
	public UIButtonWithDisable confirmButton;
	
	private Game.GameSettings gameSettings;
	private Game.GameType gameType;
	private string player1Name;
	private string player2Name;
	private MainMenu.FactionSelectCallback callback;
	// Set when an online game is being accepted: faction1 came from that game.
	private bool acceptingOnlineGame = false;
	private bool expectsTransition = false;
	private bool flowFinished = true;
	
	public Game.GameSettings GameSettings
	{
		get { return gameSettings; }
	}
	
	void Start()
	{
		factionSelectList.selectionChangeDelegate += UpdateConfirmButton;
	}
	
	public void OnShowPanel()
	{
		expectsTransition = false;
	}
	
	/// <summary>
	/// Leaving the page other than to the power page ends the flow as canceled.
	/// </summary>
	public void OnHidePanel()
	{
		if (!expectsTransition)
		{
			FinishFlow(true);
		}
	}
	
	/// <summary>
	/// Starts a new selection flow. Accepting an online game (gameInstance given) takes faction1
	/// and powerup1 from the game, so the choice here is faction2.
	/// </summary>
	public void LayoutForSelect(Game.GameType type, string player1, string player2, MainMenu.FactionSelectCallback theCallback, ServerGameInstance gameInstance)
	{
		gameType = type;
		player1Name = player1;
		player2Name = player2;
		callback = theCallback;
		gameSettings = new Game.GameSettings();
		acceptingOnlineGame = (gameInstance != null);
		expectsTransition = false;
		flowFinished = false;
		
		if (gameInstance != null)
		{
			gameSettings.faction1 = new FactionSkinSelection(gameInstance.faction1, gameInstance.skin1);
			gameSettings.powerup1 = PowerupsList.GetPowerupByName(gameInstance.powerup1);
		}
		
		LayoutForCurrentPlayer(null);
	}
	
	/// <summary>
	/// Comes back from the power page. Canceled: the player who was picking a power picks a ship
	/// again, starting from the ship picked before. Not canceled: player 2 picks next.
	/// </summary>
	public void TransitionWithSettings(Game.GameSettings settings, Game.GameType type, bool canceled)
	{
		gameSettings = settings;
		gameType = type;
		
		FactionSkinSelection previous = null;
		if (canceled)
		{
			if (gameSettings.faction2 != null)
			{
				previous = gameSettings.faction2;
				gameSettings.faction2 = null;
			}
			else
			{
				previous = gameSettings.faction1;
				gameSettings.faction1 = null;
			}
		}
		
		// Shown first, as MainMenu does for a new flow: showing the panel activates everything
		// under it, which the layout then sets right.
		MainMenu.Transition(transform.parent.gameObject);
		LayoutForCurrentPlayer(previous);
	}
	
	/// <summary>
	/// A random captain and ship that the current player may use, e.g. the computer's side. With
	/// avoidFaction1 it is another captain than faction1's when there is one, else another ship.
	/// </summary>
	public FactionSkinSelection GetRandomAvailableFactionSelection(bool avoidFaction1)
	{
		List<FactionSkinSelection> available = new List<FactionSkinSelection>();
		foreach (Faction faction in FactionList.Factions)
		{
			if (faction.IsUnknownFaction)
			{
				continue;
			}
			foreach (FactionSkin skin in faction.skins)
			{
				FactionSkinSelection selection = new FactionSkinSelection();
				selection.faction = faction;
				selection.skin = skin;
				if (selection.IsAvailableForCurrentPlayer)
				{
					available.Add(selection);
				}
			}
		}
		
		FactionSkinSelection faction1 = gameSettings.faction1;
		if (avoidFaction1 && faction1 != null)
		{
			List<FactionSkinSelection> otherCaptains = available.FindAll(s => s.faction != faction1.faction);
			List<FactionSkinSelection> otherShips = available.FindAll(s => s != faction1);
			if (otherCaptains.Count > 0)
			{
				available = otherCaptains;
			}
			else if (otherShips.Count > 0)
			{
				available = otherShips;
			}
		}
		
		if (available.Count == 0)
		{
			// Nothing unlocked to pick from: the other side's ship is the only sure choice.
			return (faction1 != null ? new FactionSkinSelection(faction1) : factionSelectList.SelectedSkin);
		}
		return available[Random.Range(0, available.Count)];
	}
	
	/// <summary>
	/// Confirm button: takes the selection for the player whose choice it is and moves to the power
	/// page. A locked selection is refused.
	/// </summary>
	public void OnClickConfirm()
	{
		if (flowFinished)
		{
			return;
		}
		
		FactionSkinSelection selection = factionSelectList.SelectedSkin;
		if (!CanConfirm(selection))
		{
			UpdateConfirmButton();
			MessageBox.Create("Locked!", "Unlock this captain and ship before you pick them.", MessageBox.MessageBoxStyle.Ok, null);
			return;
		}
		
		string player;
		if (gameSettings.faction1 == null)
		{
			gameSettings.faction1 = selection;
			player = player1Name;
		}
		else
		{
			gameSettings.faction2 = selection;
			player = player2Name;
		}
		
		// Marks the exit as expected so OnHidePanel does not report a cancel.
		expectsTransition = true;
		powerupSelectPage.TransitionWithSettings(gameSettings, gameType, player, OnPowerupSelected);
	}
	
	/// <summary>
	/// Cancel button: in pass-and-play, player 2 goes back to player 1's power choice. Otherwise
	/// the flow ends as canceled and the menu goes back (the games list when accepting an online
	/// game, else the new game panel).
	/// </summary>
	public void OnClickCancel()
	{
		if (flowFinished)
		{
			return;
		}
		
		if (gameSettings.faction1 != null && !acceptingOnlineGame)
		{
			expectsTransition = true;
			powerupSelectPage.TransitionWithSettings(gameSettings, gameType, player1Name, OnPowerupSelected);
			return;
		}
		
		// Marked finished first so the hide that follows does not report a second time.
		MainMenu.FactionSelectCallback theCallback = callback;
		flowFinished = true;
		if (acceptingOnlineGame)
		{
			MainMenu.TransitionToGamesList();
		}
		else
		{
			MainMenu.TransitionToNewGamePanel();
		}
		if (theCallback != null)
		{
			theCallback(gameSettings, true);
		}
	}
	
	/// <summary>
	/// Captains tab button.
	/// </summary>
	public void OnClickCaptainsTab()
	{
		factionSelectList.SetFactionTabActive(true);
	}
	
	/// <summary>
	/// Ships tab button.
	/// </summary>
	public void OnClickShipsTab()
	{
		factionSelectList.SetFactionTabActive(false);
	}
	
	private void LayoutForCurrentPlayer(FactionSkinSelection previous)
	{
		playerName.text = (gameSettings.faction1 == null ? player1Name : player2Name);
		factionSelectList.LayoutForSelection(previous);
		UpdateConfirmButton();
	}
	
	private void UpdateConfirmButton()
	{
		if (confirmButton != null)
		{
			confirmButton.SetEnabled(CanConfirm(factionSelectList.SelectedSkin));
		}
	}
	
	private static bool CanConfirm(FactionSkinSelection selection)
	{
		return selection.faction != null && selection.skin != null && selection.IsAvailableForCurrentPlayer;
	}
	
	/// <summary>
	/// The power page's callback. It ends the flow; a later report from that page (its panel
	/// hiding after the flow ended) is ignored.
	/// </summary>
	private void OnPowerupSelected(Game.GameSettings settings, bool canceled)
	{
		gameSettings = settings;
		FinishFlow(canceled);
	}
	
	private void FinishFlow(bool canceled)
	{
		if (flowFinished)
		{
			return;
		}
		flowFinished = true;
		
		if (callback != null)
		{
			callback(gameSettings, canceled);
		}
	}
}
