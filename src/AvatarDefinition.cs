/*
 * Purchasable avatar entry with an icon texture, saved under the prefix "avatar_".
 */
using UnityEngine;

public class AvatarDefinition : PurchasableBaseDefinition
{
    public Texture2D icon;
	
	protected override string GetSerializePrefix()
	{
		return "avatar_";
	}
	
	protected override string GetDisplayPurchaseName()
	{
		return "this profile picture";
	}
}
