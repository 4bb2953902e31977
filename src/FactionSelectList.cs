// The captain and ship lists of the match setup.
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The captains tab and the ships tab of the faction select page. The captains tab lists every
/// known faction, the ships tab the skins of the selected captain. Picking a captain keeps its ship
/// when the captain does not change, otherwise it takes the captain's first unlocked ship.
/// </summary>
public class FactionSelectList : PreloadMonoBehaviour
{
	public delegate void SelectionChangeDelegate();
	
	// The captains tab: one icon per known faction. Its object is active only with its tab.
	public SingleSelectScrollList factionScrollList;
	// The ships tab: one icon per skin, the selected captain's active. Active only with its tab.
	public SingleSelectScrollList skinScrollList;
	// The icon item, with a UITextureInstanced at its root.
	public GameObject iconPrefab;
	// Optional: the tab buttons, highlighted while their tab is active.
	public UITabButton factionTabButton;
	public UITabButton skinTabButton;
	// Optional: the name of the selected captain (captains tab) or ship (ships tab).
	public UILabel selectionLabel;
	
	public SelectionChangeDelegate selectionChangeDelegate;
	
	private List<FactionComponentUI> factionIcons = new List<FactionComponentUI>();
	private List<FactionComponentUI> skinIcons = new List<FactionComponentUI>();
	private bool built = false;
	private FactionSkinSelection selection;
	private bool factionTabActive = true;
	// Set while the lists are moved to a selection from code, so their reports are not taken as
	// picks.
	private bool updatingLists = false;
	
	/// <summary>
	/// A copy of the selection, so changing the list later does not change a stored selection.
	/// </summary>
	public FactionSkinSelection SelectedSkin
	{
		get
		{
			if (selection == null)
			{
				selection = DefaultSelection();
			}
			return new FactionSkinSelection(selection);
		}
	}
	
	public bool FactionTabActive
	{
		get { return factionTabActive; }
	}
	
	public override void OnPreLoad()
	{
		BuildIcons();
	}
	
	/// <summary>
	/// Shows the captains tab with the given selection, or the first unlocked captain when it is
	/// null or not in the list, and reports the selection.
	/// </summary>
	public void LayoutForSelection(FactionSkinSelection initial)
	{
		BuildIcons();
		
		if (initial == null || FindIcon(factionIcons, initial.faction, null) == null)
		{
			initial = DefaultSelection();
		}
		selection = new FactionSkinSelection(initial);
		if (selection.skin == null && selection.faction != null)
		{
			selection.skin = DefaultSkin(selection.faction);
		}
		
		// Every captain is listed; a hidden menu panel has its objects turned off.
		foreach (FactionComponentUI icon in factionIcons)
		{
			icon.gameObject.SetActive(true);
		}
		
		updatingLists = true;
		factionScrollList.SelectItem(IconObject(FindIcon(factionIcons, selection.faction, null)));
		factionScrollList.LayoutWidgets();
		ShowSkinsOfSelectedFaction();
		updatingLists = false;
		
		SetFactionTabActive(true);
	}
	
	/// <summary>
	/// Shows the captains tab (true) or the ships tab (false) and reports the selection, which the
	/// page reads per tab.
	/// </summary>
	public void SetFactionTabActive(bool active)
	{
		factionTabActive = active;
		ApplyVisibility();
		// A tab button unselects itself in its Start, so the highlight is set again next frame.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ApplyVisibilityNextFrame());
		}
		
		TriggerSelectionChange();
	}
	
	/// <summary>
	/// Shows the selection's name and tells the listeners, e.g. after a purchase changed what is
	/// locked.
	/// </summary>
	public void TriggerSelectionChange()
	{
		if (selectionLabel != null && selection != null)
		{
			if (factionTabActive)
			{
				selectionLabel.text = (selection.faction != null ? selection.faction.displayName : string.Empty);
			}
			else
			{
				selectionLabel.text = (selection.skin != null ? selection.skin.displayName : string.Empty);
			}
		}
		
		if (selectionChangeDelegate != null)
		{
			selectionChangeDelegate();
		}
	}
	
	/// <summary>
	/// Showing a menu panel activates everything under it, both tabs and every ship icon, so what
	/// is shown is set again now and, after the panel's other objects have started, next frame.
	/// </summary>
	void OnEnable()
	{
		ApplyVisibility();
		StartCoroutine(ApplyVisibilityNextFrame());
	}
	
	private IEnumerator ApplyVisibilityNextFrame()
	{
		yield return null;
		ApplyVisibility();
	}
	
	/// <summary>
	/// Shows the active tab's list and highlight, and only the selected captain's ship icons.
	/// </summary>
	private void ApplyVisibility()
	{
		factionScrollList.gameObject.SetActive(factionTabActive);
		skinScrollList.gameObject.SetActive(!factionTabActive);
		
		if (selection != null)
		{
			foreach (FactionComponentUI icon in skinIcons)
			{
				icon.gameObject.SetActive(icon.factionSkin.faction == selection.faction);
			}
		}
		
		if (factionTabButton != null)
		{
			if (factionTabActive) { factionTabButton.EnableTab(); } else { factionTabButton.DisableTab(); }
		}
		if (skinTabButton != null)
		{
			if (factionTabActive) { skinTabButton.DisableTab(); } else { skinTabButton.EnableTab(); }
		}
	}
	
	private void OnFactionIconSelected(GameObject item)
	{
		if (updatingLists)
		{
			return;
		}
		FactionComponentUI icon = item.GetComponent<FactionComponentUI>();
		if (icon == null)
		{
			return;
		}
		
		// Another captain brings its own default ship; the same captain keeps the chosen ship.
		if (selection == null || selection.faction != icon.factionSkin.faction)
		{
			selection = new FactionSkinSelection(icon.factionSkin);
		}
		
		updatingLists = true;
		ShowSkinsOfSelectedFaction();
		updatingLists = false;
		
		TriggerSelectionChange();
	}
	
	private void OnSkinIconSelected(GameObject item)
	{
		if (updatingLists)
		{
			return;
		}
		FactionComponentUI icon = item.GetComponent<FactionComponentUI>();
		if (icon == null)
		{
			return;
		}
		
		selection = new FactionSkinSelection(icon.factionSkin);
		TriggerSelectionChange();
	}
	
	private void ShowSkinsOfSelectedFaction()
	{
		foreach (FactionComponentUI icon in skinIcons)
		{
			icon.gameObject.SetActive(icon.factionSkin.faction == selection.faction);
		}
		skinScrollList.SelectItem(IconObject(FindIcon(skinIcons, selection.faction, selection.skin)));
		skinScrollList.LayoutWidgets();
		
		// The ships list falls back to the captain's first ship when the selected one is not
		// there, so the selection follows what it shows.
		GameObject shown = skinScrollList.SelectedItem;
		FactionComponentUI shownIcon = (shown != null ? shown.GetComponent<FactionComponentUI>() : null);
		if (shownIcon != null)
		{
			selection = new FactionSkinSelection(shownIcon.factionSkin);
		}
	}
	
	/// <summary>
	/// Builds the icons once: a captain icon per known faction (carrying its default ship) and a
	/// ship icon per skin. The unknown faction is left out, as on the other ship pages.
	/// </summary>
	private void BuildIcons()
	{
		if (built)
		{
			return;
		}
		built = true;
		
		factionScrollList.selectionChangeDelegate += OnFactionIconSelected;
		skinScrollList.selectionChangeDelegate += OnSkinIconSelected;
		
		foreach (Faction faction in FactionList.Factions)
		{
			if (faction.IsUnknownFaction)
			{
				continue;
			}
			
			factionIcons.Add(CreateIcon(factionScrollList, faction, DefaultSkin(faction), faction.iconShipPage, faction.KeyName));
			
			foreach (FactionSkin skin in faction.skins)
			{
				FactionComponentUI skinIcon = CreateIcon(skinScrollList, faction, skin, skin.icon, skin.KeyName);
				// Only the selected captain's ships are turned on.
				skinIcon.gameObject.SetActive(false);
				skinIcons.Add(skinIcon);
			}
		}
	}
	
	private FactionComponentUI CreateIcon(SingleSelectScrollList list, Faction faction, FactionSkin skin, Texture2D texture, string itemName)
	{
		GameObject go = (GameObject)GameObject.Instantiate(iconPrefab);
		go.name = itemName;
		
		UITextureInstanced icon = go.GetComponent<UITextureInstanced>();
		if (icon != null)
		{
			icon.SetTexture(texture);
		}
		
		FactionComponentUI comp = go.AddComponent<FactionComponentUI>();
		comp.factionSkin.faction = faction;
		comp.factionSkin.skin = skin;
		
		go.transform.parent = list.listParent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return comp;
	}
	
	/// <summary>
	/// The first captain whose default ship is unlocked, else the first captain.
	/// </summary>
	private FactionSkinSelection DefaultSelection()
	{
		BuildIcons();
		foreach (FactionComponentUI icon in factionIcons)
		{
			if (icon.factionSkin.skin != null && icon.factionSkin.IsAvailableForCurrentPlayer)
			{
				return new FactionSkinSelection(icon.factionSkin);
			}
		}
		return (factionIcons.Count > 0 ? new FactionSkinSelection(factionIcons[0].factionSkin) : new FactionSkinSelection());
	}
	
	private static FactionSkin DefaultSkin(Faction faction)
	{
		foreach (FactionSkin skin in faction.skins)
		{
			if (!skin.IsLocked)
			{
				return skin;
			}
		}
		return (faction.skins.Count > 0 ? faction.skins[0] : null);
	}
	
	/// <summary>
	/// The icon of the faction, and of the skin when one is given.
	/// </summary>
	private static FactionComponentUI FindIcon(List<FactionComponentUI> icons, Faction faction, FactionSkin skin)
	{
		foreach (FactionComponentUI icon in icons)
		{
			if (icon.factionSkin.faction == faction && (skin == null || icon.factionSkin.skin == skin))
			{
				return icon;
			}
		}
		return null;
	}
	
	private static GameObject IconObject(FactionComponentUI icon)
	{
		return (icon != null ? icon.gameObject : null);
	}
}
