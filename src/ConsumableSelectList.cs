// The power list of the match setup.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists "no power" followed by every consumable of ConsumablesList, one icon each, with one of
/// them selected. Each icon shows its cost only while showPurchases is set.
/// </summary>
public class ConsumableSelectList : PreloadMonoBehaviour
{
	// The list the icons are laid out in.
	public SingleSelectScrollList scrollList;
	// The icon item: a UITextureInstanced at its root and a UILabel below it for the cost.
	public GameObject itemPrefab;
	// The icon of the "no power" item.
	public Texture2D noPowerIcon;
	// Optional: the selected power's name and description.
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	
	// Costs are shown on the icons when set (online games, where powers cost coins).
	public bool showPurchases = false;
	
	private List<ConsumableComponentUI> items = new List<ConsumableComponentUI>();
	private List<UILabel> costLabels = new List<UILabel>();
	private bool built = false;
	
	/// <summary>
	/// The consumable of the selected icon; null when "no power" is selected.
	/// </summary>
	public ConsumableDefinition SelectedConsumable
	{
		get
		{
			GameObject selected = scrollList.SelectedItem;
			if (selected == null)
			{
				return null;
			}
			ConsumableComponentUI item = selected.GetComponent<ConsumableComponentUI>();
			return (item != null ? item.consumable : null);
		}
	}
	
	public override void OnPreLoad()
	{
		BuildItems();
	}
	
	void OnEnable()
	{
		Server.onGameDataReceived += UpdateCosts;
	}
	
	void OnDisable()
	{
		Server.onGameDataReceived -= UpdateCosts;
	}
	
	/// <summary>
	/// Selects the consumable that gives this power, or "no power" when the power is null or no
	/// consumable gives it, and shows or hides the costs as showPurchases says.
	/// </summary>
	public void ResetSelection(PowerupDefinition powerup)
	{
		BuildItems();
		
		ConsumableComponentUI selected = items[0];
		if (powerup != null)
		{
			foreach (ConsumableComponentUI item in items)
			{
				if (item.consumable != null && item.consumable.powerup == powerup)
				{
					selected = item;
					break;
				}
			}
		}
		
		// Every icon is listed. A hidden menu panel has its objects turned off, so they are
		// turned on again before the layout, which takes only active ones.
		foreach (ConsumableComponentUI item in items)
		{
			item.gameObject.SetActive(true);
		}
		
		UpdateCosts();
		scrollList.SelectItem(selected.gameObject);
		scrollList.LayoutWidgets();
		UpdateLabels();
	}
	
	private void OnItemSelected(GameObject item)
	{
		UpdateLabels();
	}
	
	private void UpdateLabels()
	{
		ConsumableDefinition consumable = SelectedConsumable;
		PowerupDefinition powerup = (consumable != null ? consumable.powerup : null);
		
		if (nameLabel != null)
		{
			nameLabel.text = (powerup != null ? powerup.displayName : "NO POWER");
		}
		if (descriptionLabel != null)
		{
			descriptionLabel.text = (powerup != null ? powerup.description : "Play this match without a power.");
		}
	}
	
	private void UpdateCosts()
	{
		for (int i = 0; i < items.Count; i++)
		{
			UILabel costLabel = costLabels[i];
			if (costLabel == null)
			{
				continue;
			}
			
			ConsumableDefinition consumable = items[i].consumable;
			bool show = showPurchases && consumable != null;
			costLabel.enabled = show;
			if (show)
			{
				costLabel.text = Currency.FormatCurrencyCount(consumable.Cost);
			}
		}
	}
	
	/// <summary>
	/// Builds the icons once, "no power" first.
	/// </summary>
	private void BuildItems()
	{
		if (built)
		{
			return;
		}
		built = true;
		
		scrollList.selectionChangeDelegate += OnItemSelected;
		
		CreateItem(null, noPowerIcon, "none");
		foreach (ConsumableDefinition consumable in ConsumablesList.Consumables)
		{
			CreateItem(consumable, consumable.Icon, consumable.name);
		}
	}
	
	private void CreateItem(ConsumableDefinition consumable, Texture2D texture, string itemName)
	{
		GameObject go = (GameObject)GameObject.Instantiate(itemPrefab);
		go.name = itemName;
		
		UITextureInstanced icon = go.GetComponent<UITextureInstanced>();
		if (icon != null)
		{
			icon.SetTexture(texture);
		}
		
		ConsumableComponentUI comp = go.AddComponent<ConsumableComponentUI>();
		comp.consumable = consumable;
		
		// The list may still be hidden, so inactive labels are searched too.
		UILabel[] labels = go.GetComponentsInChildren<UILabel>(true);
		
		go.transform.parent = scrollList.listParent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		
		items.Add(comp);
		costLabels.Add(labels.Length > 0 ? labels[0] : null);
	}
}
