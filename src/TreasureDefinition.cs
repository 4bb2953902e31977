/*
 * Describes a coin pack or other real-money product and answers whether the player owns it. A
 * consumable is never owned; any other product's ownership comes from the logged-in user's record
 * or, when offline, from OfflinePurchaseCache.
 */
using System;
using UnityEngine;

public class TreasureDefinition : MonoBehaviour
{
	public string productIdentifier;
	public string samsungSku;
	public bool hidden;
	public bool consumable;
	public int numCoins;
	public int analyticsCost;
	public string displayName;
	public string description;
	public string descriptionShort;
	public string highlightText;
	public bool showCoin;
	public Texture2D icon;
	
	private string cachedSourcePage;
	
	public bool IsLocked
	{
		get { return true; }
	}
	
	public bool HasProductInfo
	{
		get { return false; }
	}
	
	public bool CanBuy
	{
		get { return this.HasProductInfo && Server.PurchasingEnabled; }
	}

	public bool IsOwned
	{
		get
		{
			if (this.consumable)
			{
				return false;
			}
			
			if (Server.IsLoggedIn)
			{
				return Server.localUser.HasPurchasedNonConsumableIAP(this.productIdentifier);
			}

			// is offline, check offline purchase cache
			return OfflinePurchaseCache.HasPurchasedNonConsumableIAP(this.productIdentifier);
		}
	}

	/// <summary>
	/// Only an owned item reads "OWNED", and every other case reads "DISABLED".
	/// </summary>
	public string PurchaseLabel
	{
		get
		{
			if (this.IsOwned)
			{
				return "OWNED";
			}

			return "DISABLED";
		}
	}
	
	/// <summary>
	/// An owned item returns without a message; otherwise a message box is shown, and when CanBuy
	/// holds, the source page is kept for PostPurchaseAnalyticsEvent.
	/// </summary>
	public void TryPurchase(string sourcePage, Action successCallback)
	{
        if (this.IsOwned == true)
        {
            return;
        }

		if (CanBuy == true)
        {
			cachedSourcePage = sourcePage;
			
			MessageBox.Create("Oops!", "Purchasing is currently disabled.");
        }
        else
        {
            MessageBox.Create("Oops!", "Purchasing is not enabled on this device.");
        }
	}
	
	public void PostPurchaseAnalyticsEvent()
	{
		AnalyticsHelper.PostPurchaseTreasureAnalytics(productIdentifier, consumable, cachedSourcePage, analyticsCost);
	}
}
