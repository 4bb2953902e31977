/*
 * Drives the buy panel and powerup display for the entry selected in a FactionSelectList.
 * UpdateButtons runs on selection change, one frame after enabling, and when game data arrives
 * while active. It hides the buy panel, then shows it with a cost when the selection is locked. On
 * the faction tab this applies to a locked, known faction; on the ship tab it applies to a locked
 * skin that is not player one's selection. OnClickBuy rechecks the lock before buying, and a
 * finished purchase re-raises the selection change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipSelectPage : MonoBehaviour
{
	public FactionSelectPage factionSelectPage;
	public FactionSelectList factionSelectList;
	
	public UILabel labelBuyTitle;
	public UILabel labelCost;

	public UILabel labelPowerupActive;
	public UILabel labelPowerupPassive;
	
	public UITextureInstanced iconPowerupActive;
	public UITextureInstanced iconPowerupPassive;
	
	public Texture2D randomPowerupIcon;
	
	public UISprite spriteCoin;
	
	public GameObject buyButton;
	public UIPanel buyPanel;
	
	private FactionSkinSelection SelectedSkin {
		get { return factionSelectList.SelectedSkin; }
	}
	
	public void Start()
	{
		factionSelectList.selectionChangeDelegate += OnListSelectionChanged;
	}
	
	private void OnEnable()
	{
		StartCoroutine(DelayedUpdateButtons());
		Server.onGameDataReceived += GameDataUpdated;
	}
	
	private void OnDisable()
	{
		Server.onGameDataReceived -= GameDataUpdated;
	}
	
	private void GameDataUpdated()
	{	
		if (enabled && gameObject.activeInHierarchy)
		{
			UpdateButtons();
		}
	}
	
	private IEnumerator DelayedUpdateButtons()
	{
		yield return null;
		UpdateButtons();
	}
	
	public void OnListSelectionChanged ()
	{
		UpdateButtons();
	}
	
	private void UpdateButtons()
	{
		Game.GameSettings gameSettings = factionSelectPage.GameSettings;
		buyPanel.enabled = false;
		// Hidden and unclickable first, so any case that does not match leaves nothing to buy.
		buyButton.collider.enabled = false;
		
		Faction faction = SelectedSkin.faction;
		
		if (factionSelectList.FactionTabActive)
		{
			bool factionIsUnknown = faction.IsUnknownFaction;
			if (!factionIsUnknown && faction.IsLocked)
			{
				labelCost.text = Currency.FormatCurrencyCount(faction.Cost);
				buyPanel.enabled = true;
				buyButton.collider.enabled = true;
			}
		}
		else
		{
			// A skin equal to player one's selection is never offered for purchase here.
			bool isOtherPlayersShip = (gameSettings.faction1 != null && SelectedSkin == gameSettings.faction1);
			if (!isOtherPlayersShip && SelectedSkin.skin.IsLocked)
			{
				labelBuyTitle.text = "UNLOCK SHIP";
				labelCost.text = Currency.FormatCurrencyCount(SelectedSkin.skin.Cost);
				buyPanel.enabled = true;
                buyButton.collider.enabled = true;
            }
		}
		
		// Powerups come from the faction on both tabs; a missing one shows randomPowerupIcon with
		// empty text.
		UpdatePowerup(faction.powerup, labelPowerupActive, iconPowerupActive);
		UpdatePowerup(faction.powerupPassive, labelPowerupPassive, iconPowerupPassive);
	}
	
	private void UpdatePowerup(PowerupDefinition powerup, UILabel label, UITextureInstanced icon)
	{
		if (powerup != null)
		{
			label.text = powerup.description;
			icon.SetTexture(powerup.icon);
		}
		else
		{
			label.text = string.Empty;
			icon.SetTexture(randomPowerupIcon);
		}
	}

	public void OnClickBuy ()
	{
		Faction faction = factionSelectList.SelectedSkin.faction;
		FactionSkin skin = factionSelectList.SelectedSkin.skin;
		
		if (factionSelectList.FactionTabActive)
		{
			// When the item is no longer locked, or is missing, since the last layout, the buttons
			// are just refreshed.
			if (faction == null || !faction.IsLocked)
			{
				UpdateButtons();
				return;
			}
			faction.TryPurchase(PurchaseFinished, "start_match_select");
		}
		else
		{
			if (skin == null || !skin.IsLocked)
			{
				UpdateButtons();
				return;
			}
			
			// Buying a skin of a locked faction needs confirmation; the callback reads the
			// selection again when answered.
			if (faction.IsLocked)
			{
				MessageBox.Create(
						"Are you sure?",
						"You are unlocking a ship for a captain you don't own.\n\nAre you sure you want to do this?\n",
						MessageBox.MessageBoxStyle.YesNo,
						MessageBoxSkinCallback);
				
				return;
			}
			
			skin.TryPurchase(PurchaseFinished, "start_match_select");
		}
	}
	
	private void MessageBoxSkinCallback(int option)
	{
		if (option == (int)MessageBox.MessageBoxOption.Yes)
		{
			FactionSkin skin = factionSelectList.SelectedSkin.skin;
			skin.TryPurchase(PurchaseFinished, "start_match_select");
		}
	}
	
	private void PurchaseFinished()
	{
		// Refreshes by re-raising the list's selection change instead of calling UpdateButtons
		// directly.
		factionSelectList.TriggerSelectionChange();
	}
}
