/*
 * Lays out one faction's ship entry with its name, icon, and active and passive powerups. It
 * switches between the coin cost widgets and an owned label depending on whether the faction is
 * locked. Buying goes through the faction's purchase, with a callback that redraws the button. The
 * skins button hands this faction to the owning page.
 */
using UnityEngine;

public class ShipsPageItem : MonoBehaviour
{
	public UILabel labelName;
	public UITextureInstanced icon;
	public UILabel labelCost;
	public UILabel labelOwned;
	public UILabel labelPowerupActiveName;
	public UILabel labelPowerupPassiveName;
	public UILabel labelPowerupActiveDesc;
	public UILabel labelPowerupPassiveDesc;
	public UITextureInstanced powerupActiveIcon;
	public UITextureInstanced powerupPassiveIcon;
	public UISprite buyButtonBackground;
	public GameObject coinBase;

	private Faction faction;
	private ShipsPage shipsPage;
	
	void OnEnable()
	{
		UpdateButton();
	}

	public void LayoutForFaction(ShipsPage page, Faction faction)
	{
		this.faction = faction;
		this.shipsPage = page;

		labelName.text = faction.displayName;
		icon.SetTexture(faction.iconShipPage);

		PowerupDefinition activePowerup = faction.powerup;
		labelPowerupActiveName.text = activePowerup.displayName;
		labelPowerupActiveDesc.text = activePowerup.description;
		powerupActiveIcon.SetTexture(activePowerup.icon);
		
		PowerupDefinition passivePowerup = faction.powerupPassive;
		labelPowerupPassiveName.text = passivePowerup.displayName;
		labelPowerupPassiveDesc.text = passivePowerup.description;
		powerupPassiveIcon.SetTexture(passivePowerup.icon);

		UpdateButton();
	}

	public void OnClickSkins()
	{
		shipsPage.OnClickSkins(this.faction);
	}

	public void OnClickBuy()
	{
		faction.TryPurchase(PurchaseFinished, "ships_page");
	}
	
	void PurchaseFinished()
	{
		UpdateButton();
	}

	public void UpdateButton()
	{
		// OnEnable can run before LayoutForFaction has set a faction, so the update is skipped in
		// that case.
		if (faction == null) { return; }
		bool locked = faction.IsLocked;

		// enable coin cost
		GameObject coinObject = buyButtonBackground.transform.parent.gameObject;
		Utility.EnableWidgetsNGUI(coinObject, locked);

		// disable owned label
		labelOwned.enabled = !locked;
		
		// The cost text is only written while the faction is locked; once it is owned, the label
		// keeps its last text.
		if (locked)
		{
			labelCost.text = Currency.FormatCurrencyCount(faction.Cost);
		}
	}
}
