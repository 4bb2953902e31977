/*
 * Represents one avatar choice in a selection list. It shows the avatar's icon and cost,
 * highlights it when its key matches the stored selected avatar, and shows the cost widgets only
 * while the avatar is locked. Clicking a locked avatar starts a purchase whose callback refreshes
 * the locked state. Clicking an unlocked one goes through SelectAvatar, which hides the avatar
 * dialog, stores the key and refreshes the profile display.
 */
using UnityEngine;

public class AvatarItem : MonoBehaviour
{
	public UITextureInstanced icon;
	public UISprite highlight;
	public UILabel labelCost;

	private AvatarDefinition avatarDefinition;
	private bool selected = false;
	
	public bool IsSelected
	{
		get
		{
			if (avatarDefinition == null) { return false; }
			return avatarDefinition.KeyName == ProfileDisplay.SelectedAvatar;
		}
	}
	
	public void LayoutForAvatar(AvatarDefinition avatar)
	{
		avatarDefinition = avatar;
		icon.SetTexture(avatarDefinition.icon);
		highlight.enabled = false;

		UpdateCost();
	}

	public void UpdateCost()
	{
		labelCost.text = Currency.FormatCurrencyCount(avatarDefinition.Cost);

		UpdateLockedState();
	}
	
	void OnEnable()
	{
		highlight.enabled = IsSelected;
		UpdateLockedState();
	}
	
	void UpdateLockedState()
	{
		// Skips the update until LayoutForAvatar has assigned a definition, since OnEnable can run
		// before that.
		if (!avatarDefinition) { return; }

		bool isLocked = avatarDefinition.IsLocked;
		Utility.EnableWidgetsNGUI(labelCost.transform.parent.gameObject, isLocked);

	}
	
	public void OnClick()
	{
		if (avatarDefinition.IsLocked)
		{
			avatarDefinition.TryPurchase(PurchaseFinished, "avatar_dialog");
		}
		else
		{
			SelectAvatar(avatarDefinition.KeyName);
		}
	}
	
	void PurchaseFinished()
	{
		// Update state
		UpdateLockedState();
	}
	
	public static void SelectAvatar(string avatar)
	{
		Dialog.Hide(Dialog.DialogType.AvatarSelect);
		ProfileDisplay.SelectedAvatar = avatar;
		ProfileDisplay.OnUserDataUpdated();
	}
}
