/*
 * Base for items bought with coins, priced by the server's global game data under KeyName, which
 * joins the subclass prefix to serializedName. TryPurchase checks the cached coin count, then asks
 * for confirmation. A yes either posts the purchase when logged in or records it in the offline
 * purchase cache. Both paths end in FinishPurchase, which plays a sound and calls the stored
 * callback. Each answer to the prompt is reported as an analytics event.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class PurchasableBaseDefinition : MonoBehaviour
{
	public string displayName;
	public string serializedName;
	
	public int Cost {
		get {
			int cost = Server.GlobalGameData.GetNonConsumableCost(KeyName);
			return cost;
		}
	}
	
	public virtual bool IsLocked {
		get {
			return false;
		}
	}
	
	public string KeyName {
		get {
			// E.g. a prefix of "skin_" and a serializedName of "red" give "skin_red".
			return GetSerializePrefix() + this.serializedName;
		}
	}
	
	protected abstract string GetSerializePrefix();

	protected virtual string GetDisplayPurchaseName() {
		return string.Format("'{0}'", this.displayName);
	}
	
	
	private Server.SuccessDelegate purchaseCallback;
	/// <summary>
	/// Static, so it is shared by all items and holds the page from the most recent TryPurchase.
	/// </summary>
	private static string cachedSourcePage;
	public void TryPurchase(Server.SuccessDelegate callback, string sourcePage)
	{
		cachedSourcePage = sourcePage;
		
		string itemName = GetDisplayPurchaseName();
		
		// When coins are short, the callback is not stored and no analytics event is posted.
		if (this.Cost > Currency.Count) {
			MessageBox.Create("Not enough coins!", "You don't have enough to coins to unlock that.",
			                  MessageBox.MessageBoxStyle.Ok, null);
			return;
		}
		
		string message = string.Format("Do you want to unlock {0} for {1} coins?", itemName, this.Cost);
		MessageBox.Create("Unlock?", message, MessageBox.MessageBoxStyle.YesNo, MessageBoxPurchaseCallback);
		
		this.purchaseCallback = callback;
	}
	
	private void MessageBoxPurchaseCallback(int option)
	{
		bool clickedYes = (option == (int) MessageBox.MessageBoxOption.Yes);
		if (clickedYes) {
			if (Server.IsLoggedIn) {
				StatusDialog.Show("Unlocking...");
				
				List<object> fields = new List<object>();
				fields.Add("purchase");
				fields.Add(this.KeyName);
				fields.Add("cost");
				fields.Add(this.Cost);
				
				string jsonStr = JsonHelper.createFromArray(fields.ToArray());
				Server.Post("users/purchases", jsonStr, OnPurchaseRequestComplete);	
			} else {
				CompleteOfflinePurchase();
			}
		}
		
		
		PostAnalyticsEvent("unlock_confirm_purchase", clickedYes);
	}
	
	private void PostAnalyticsEvent(string eventName, bool clickedYes)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("click_yes", clickedYes);
		data.Add("type", this.GetSerializePrefix());
		data.Add("key", this.serializedName);
		data.Add("cost", this.Cost);
		data.Add("page", cachedSourcePage);
		AnalyticsHelper.PostEvent(eventName, data);
	}
	
	
	private void CompleteOfflinePurchase()
	{
		// Purchased successful offline.
		OfflinePurchaseCache.UnlockedItem(this.KeyName, this.Cost);
		
		FinishPurchase();
	}
	
	private void OnPurchaseRequestComplete(string text, int status, bool timeout)
	{
		StatusDialog.Close();
		
		// On a failed request the server's text is shown, and the callback stays stored but is not
		// called.
		if (status != Server.HTTP_OK) {
			MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, null);
			return;
		}
		
		// Purchased successfully.
		Server.ParseUserData(text, false);
		
		FinishPurchase();
	}
	
	private void FinishPurchase()
	{
		Utility.PlaySound(MainMenu.PurchaseSound);
		
		if (this.purchaseCallback != null) {
			this.purchaseCallback();
			// Cleared after the call, so it doesn't fire again until TryPurchase stores a new one.
			this.purchaseCallback = null;
		}
	}
}
