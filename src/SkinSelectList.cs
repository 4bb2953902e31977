/*
 * Lists ship skins for one faction at a time and shows a 3D model, ownership text and a buy button
 * for the selected skin. OnPreLoad builds one hidden icon for each skin of every known faction
 * under the scroll list. LayoutForFaction then waits one frame before showing only that faction's
 * icons and laying out the list. Selection changes from the scroll list swap the model and refresh
 * the buttons. The buttons are also refreshed on currency changes, game data updates and finished
 * purchases.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SkinSelectList : PreloadMonoBehaviour
{
	public UILabel teamHeaderLabel;
	public UILabel skinNameLabel;
	public GameObject iconPrefab;
	public SingleSelectScrollList iconScrollList;
	public Transform shipViewParent;
	public UITextureInstanced teamLogo;
	public UILabel costLabel;
	public UILabel ownedLabel;
	public GameObject buyButton;
	
	private List<FactionComponentUI> factionIcons = new List<FactionComponentUI>();
	private GameObject shipModel;
	private FactionComponentUI selectedIcon;
	
	public FactionSkinSelection SelectedSkin
	{
		// Reading this before any icon has been selected dereferences a null reference.
		get { return this.selectedIcon.factionSkin; }
	}
	
	public List<FactionComponentUI> FactionIcons
	{
		get { return factionIcons; }
	}

	public override void OnPreLoad()
	{
		foreach (var faction in FactionList.Factions)
		{
			// Unknown factions get no icons, so they never appear in this list.
			if (faction.IsUnknownFaction)
			{
				continue;
			}
		
			for (int i = 0; i < faction.skins.Count; i++)
			{
				GameObject icon = (GameObject)GameObject.Instantiate(this.iconPrefab);
				UITextureInstanced textureInstanced = icon.GetComponent<UITextureInstanced>();
				textureInstanced.SetTexture(faction.skins[i].icon);
				
				FactionComponentUI factionIcon = icon.AddComponent<FactionComponentUI>();
				factionIcon.factionSkin.faction = faction;
				factionIcon.factionSkin.skin = faction.skins[i];
				factionIcons.Add(factionIcon);
				
				icon.transform.parent = this.iconScrollList.listParent.transform;
				icon.transform.localPosition = Vector3.zero;
				
				icon.SetActiveRecursively(false);
			}
		}
	}
	
	void Start()
	{
		iconScrollList.selectionChangeDelegate += OnListSelectionChanged;
	}

	void OnEnable()
	{
		Currency.countChangedDelegate += OnCurrencyCountChanged;
		Server.onGameDataReceived += GameDataUpdated;
	}
	
	void OnDisable()
	{
		Currency.countChangedDelegate -= OnCurrencyCountChanged;
		Server.onGameDataReceived -= GameDataUpdated;
	}

	void GameDataUpdated()
	{
		if (enabled && gameObject.activeInHierarchy)
		{
			UpdateButtons();
		}
	}
	
	public void LayoutForFaction(Faction faction)
	{
		// Clearing the selection makes the next selection event count as a change, so the model is
		// rebuilt even if the same skin is picked again.
		selectedIcon = null;
		
		// do this next frame so EnsureVisible works.
		StartCoroutine(DelayedLayoutForFaction(faction));
	}
	
	IEnumerator DelayedLayoutForFaction(Faction faction)
	{
		yield return null;
		
		foreach (FactionComponentUI icon in FactionIcons)
		{
			icon.gameObject.SetActive(icon.factionSkin.faction == faction);
		}
		
		iconScrollList.LayoutWidgets();

		teamHeaderLabel.text = faction.displayName;
		teamLogo.SetTexture(faction.Logo);
		
		UpdateButtons();
	}
	
	public void OnListSelectionChanged(GameObject selection)
	{
		FactionComponentUI newSelection = selection.GetComponent<FactionComponentUI>();
		if (newSelection != null)
		{
			skinNameLabel.text = newSelection.factionSkin.skin.displayName;
		}

		// The name label updates on every event, but the model and buttons are rebuilt only when
		// the selected icon actually changes.
		if (newSelection == selectedIcon)
		{
			return;
		}
		
		selectedIcon = newSelection;

		if (shipModel != null)
		{
			Destroy(shipModel);
			shipModel = null;
		}
		if (SelectedSkin.skin.meshPrefab != null)
		{
			shipModel = GameObject.Instantiate(SelectedSkin.skin.meshPrefab) as GameObject;
			shipModel.transform.parent = shipViewParent;
			shipModel.transform.localPosition = Vector3.zero;
			// Adds a 270-degree turn about the y axis to the model's current local rotation.
			shipModel.transform.localRotation *= Quaternion.Euler(new Vector3(0, 270, 0));
			shipModel.transform.localScale = Vector3.one;
			Utility.SetLayerRecursively(shipModel, shipViewParent.gameObject.layer); // set all child objects to parent layer.
		}
		UpdateButtons();
	}
	
	void UpdateButtons()
	{
		bool factionLocked = SelectedSkin.faction.IsLocked;
		bool skinLocked = SelectedSkin.skin.IsLocked;
		
		// The buy button shows only when the faction is owned and the skin is not. For example, an
		// unlocked faction with a locked skin gives hideBuyButton false, so the button shows and
		// the owned label hides.
		bool hideBuyButton = factionLocked || !skinLocked;
		buyButton.SetActiveRecursively(!hideBuyButton);
		ownedLabel.enabled = hideBuyButton;
		costLabel.text = Currency.FormatCurrencyCount(SelectedSkin.skin.Cost);
		
		// If the faction is locked, the captain text wins even when the skin is unlocked; the cost
		// label is written in every case.
		if (factionLocked)
		{
			ownedLabel.text = "CAPTAIN NOT OWNED";
		}
		else if (!skinLocked)
		{
			ownedLabel.text = "SHIP OWNED";
		}
	}
	
	public void OnCurrencyCountChanged(int newCount)
	{
		UpdateButtons();
	}
	
	void OnClickBuy()
	{
		SelectedSkin.skin.TryPurchase(PurchaseFinished, "skin_select_page");
	}
	
	void PurchaseFinished()
	{
		UpdateButtons();
	}
}
