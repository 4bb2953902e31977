/*
 * Lets the current player pick a consumable powerup during match setup and hands the updated
 * GameSettings to the caller's callback. TransitionWithSettings must run first; it stores the
 * settings, type and callback. It preselects player 2's powerup when faction2 is set, otherwise
 * player 1's. expectsTransition tells a hide caused by confirming or going back apart from any
 * other hide, which reports a cancel through callback(settings, true).
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupSelectPage : MonoBehaviour
{
	public GameObject mainPanel;
	public FactionSelectPage factionSelectPage;
	public ConsumableSelectList consumableList;
	public UILabel playerName;
	
	private Game.GameSettings gameSettings;
	private Game.GameType gameType;
	private MainMenu.FactionSelectCallback callback;
	
	private bool expectsTransition = false;
	
	public void OnShowPanel()
	{
		expectsTransition = false;
	}
	
	public void OnHidePanel()
	{
		if (!expectsTransition)
			callback(gameSettings, true);
	}
	
	public void TransitionWithSettings(Game.GameSettings settings, Game.GameType type, string player, MainMenu.FactionSelectCallback theCallback)
	{
		Announcer.PlaySelectPowerup();
		
		callback = theCallback;
		gameType = type;
		gameSettings = settings;
		playerName.text = player;
		
		// Purchasable items are listed only for online games.
		consumableList.showPurchases = (gameType == Game.GameType.Online);
		
		if (settings.faction2 != null)
			consumableList.ResetSelection(settings.powerup2);
		else
			consumableList.ResetSelection(settings.powerup1);
		
		MainMenu.Transition(mainPanel);
	}

	public void OnClickConfirm ()
	{
		ConsumableDefinition newConsumable = consumableList.SelectedConsumable;
		// Coins are checked only online. With too few coins the page stays open and offers the
		// coin purchase dialog.
		if (newConsumable != null && gameType == Game.GameType.Online)
		{
			if (Currency.Count < newConsumable.Cost)
			{
				MessageBox.Create(
						"Not enough coins!",
						"You don't have enough coins to use this power. Would you like to buy some?",
						MessageBox.MessageBoxStyle.YesNo,
						MessageBoxCoinsCallback);	
				return;
			}
			
			// Only the cost is recorded; no coins are taken here.
			gameSettings.cost = newConsumable.Cost;
		}
		
		PowerupDefinition newPowerup = (newConsumable != null ? newConsumable.powerup : null);
		// Every path below reports or moves on, so the hide that follows is no cancel.
		expectsTransition = true;
		if (gameSettings.faction2 != null)
		{	
			gameSettings.powerup2 = newPowerup;
			callback(gameSettings, false);
		}
		else
		{
			gameSettings.powerup1 = newPowerup;
			
			if (gameType == Game.GameType.Online)
			{
				callback(gameSettings, false);
			}
			else if (gameType == Game.GameType.SinglePlayer)
			{
				// In single player the opponent gets a random faction, and a random consumable
				// only when the player chose one; otherwise the opponent gets none.
				gameSettings.faction2 = factionSelectPage.GetRandomAvailableFactionSelection(true);
				
				if (gameSettings.powerup1 == null)
				{
					gameSettings.powerup2 = null;
				}
				else
				{
					List<ConsumableDefinition> consumables = ConsumablesList.Consumables;
					
					// Random.Range with integers excludes the upper bound, giving an index from 0
					// to Count - 1.
					int randSelectionIndex = Random.Range(0, consumables.Count);
					gameSettings.powerup2 = (randSelectionIndex < 0 ? null : consumables[randSelectionIndex].powerup);
				}
				
				callback(gameSettings, false);
			}
			else
			{
				// Other game types go back to faction selection with the powerup stored and
				// canceled set to false.
				TransitionToFactionSelect(false);
			}
		}
	}
	
	private void TransitionToFactionSelect(bool canceled)
	{
		// Set here as well, so going back from cancel does not also report a cancel through
		// OnHidePanel.
		expectsTransition = true;
		factionSelectPage.TransitionWithSettings(gameSettings, gameType, canceled);
	}

	public void OnClickCancel ()
	{
		TransitionToFactionSelect(true);
	}
	
	private void MessageBoxCoinsCallback(int option)
	{
		if (option == (int)MessageBox.MessageBoxOption.Yes)
			Dialog.Show(Dialog.DialogType.PurchaseCoins);
	}
}
