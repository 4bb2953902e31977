/*
 * Keeps a device-side record of non-consumable purchases and item unlocks in SecurePrefs, next to
 * queues of the entries the server has not confirmed yet. Each list is loaded lazily from a JSON
 * array on first use. A purchase or unlock is added to both its queue and its cached list. A sync
 * posts the queues together with the local coin count; on success it clears them and replaces the
 * cached lists with the logged-in user's server data. A failed post offers a retry that reuses the
 * stored message flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OfflinePurchaseCache
{
	/// <summary>
	/// Cached keys hold what this device treats as owned, and unconfirmed keys hold what still has
	/// to be posted to the server; each value is a JSON string array.
	/// </summary>
	private const string PREFS_KEY_CACHED_PURCHASES = "cached_purchases_nonconsumable";
	private const string PREFS_KEY_CACHED_UNLOCKS = "cached_unlocked_items";
	private const string PREFS_KEY_UNCONFIRMED_PURCHASES = "unconfirmed_purchases_nonconsumable";
	private const string PREFS_KEY_UNCONFIRMED_UNLOCKS = "unconfirmed_unlocked_items";
	
	/// <summary>
	/// Each list stays null until it is first loaded from prefs, so callers load it before use.
	/// </summary>
	private static List<string> nonConsumablePurchases = null;
	private static List<string> unlockedItems;
	private static List<string> unconfirmedNonConsumablePurchases;
	private static List<string> unconfirmedUnlockedItems;
	
	/// <summary>
	/// Stored across the asynchronous post so that the result handler and a retry reuse the
	/// caller's choice.
	/// </summary>
	private static bool showSyncMessageOnSuccess;
	
	public static bool HasDataToSync
	{
		get
		{
			LoadUnconfirmedUnlocksAndPurchases();
			// Local currency above zero also counts as data to sync.
			return unconfirmedNonConsumablePurchases.Count > 0 || unconfirmedUnlockedItems.Count > 0 || Currency.GetLocalCurrencyCount() > 0;
		}
	}
	
	public static bool HasPurchasedNonConsumableIAP(string productIdentifier)
	{
		if (nonConsumablePurchases == null)
		{
			nonConsumablePurchases = LoadListFromPrefs(PREFS_KEY_CACHED_PURCHASES);
		}
		
		return nonConsumablePurchases.Contains(productIdentifier);
	}
	
	private static List<string> LoadListFromPrefs(string prefsKey)
	{
		// A missing key reads as "[]", which gives an empty list.
		string json = SecurePrefs.GetString(prefsKey, "[]");
		string[] list = JsonHelper.ToObject<string[]>(json);
		return new List<string>(list);
	}
	
	private static void LoadUnconfirmedUnlocksAndPurchases()
	{
		if (unconfirmedNonConsumablePurchases == null)
		{
			unconfirmedNonConsumablePurchases = LoadListFromPrefs(PREFS_KEY_UNCONFIRMED_PURCHASES);
		}
		
		if (unconfirmedUnlockedItems == null)
		{
			unconfirmedUnlockedItems = LoadListFromPrefs(PREFS_KEY_UNCONFIRMED_UNLOCKS);
		}
	}
	
	// called when an IAP finished successfully
	// store it locally and send to server so it persists on other devices
	public static void PurchasedIAP(string productIdentifier)
	{
		// GetTreasureForIdentifier uses First, which throws InvalidOperationException when no
		// treasure has this identifier; consumables only add coins and are not recorded.
		TreasureDefinition treasure = TreasuresList.GetTreasureForIdentifier(productIdentifier);
		if (treasure.consumable)
		{
			// just give them the coins
			Currency.Count += treasure.numCoins;
		}
		else
		{
			// This call also loads nonConsumablePurchases, and the Add further down relies on
			// that.
			if (HasPurchasedNonConsumableIAP(productIdentifier))
			{
				// already purchased - don't store to unconfirmed purchases since we just did that the last time
				return;
			}
	
			AdHelper.AdsEnabled = false; // hide banner - everything is ads free now
			
			LoadUnconfirmedUnlocksAndPurchases();
			unconfirmedNonConsumablePurchases.Add(productIdentifier);
			
			// The unconfirmed entry queues the purchase for the next sync, and
			// SavePurchasesToPrefs then writes the cached list and calls SecurePrefs.Save.
			string unconfirmedPurchasesJson = JsonHelper.ToJson(unconfirmedNonConsumablePurchases.ToArray());
			SecurePrefs.SetString(PREFS_KEY_UNCONFIRMED_PURCHASES, unconfirmedPurchasesJson);
			
			nonConsumablePurchases.Add(productIdentifier);
			
			SavePurchasesToPrefs();
		}
	}
	
	private static void SavePurchasesToPrefs()
	{
		string json = JsonHelper.ToJson(nonConsumablePurchases.ToArray());
		SecurePrefs.SetString(PREFS_KEY_CACHED_PURCHASES, json);
		SecurePrefs.Save();
	}
	
	public static bool IsItemUnlocked(string item)
	{
		if (unlockedItems == null)
		{
			unlockedItems = LoadListFromPrefs(PREFS_KEY_CACHED_UNLOCKS);
		}
		
		return unlockedItems.Contains(item);
	}
	
	public static void UnlockedItem(string item, int cost)
	{
		// IsItemUnlocked loads unlockedItems, which the Add below needs; an item that is already
		// unlocked is not charged again.
		if (IsItemUnlocked(item))
		{
			return;
		}
	
		Currency.Count -= cost;
		
		LoadUnconfirmedUnlocksAndPurchases();
		unconfirmedUnlockedItems.Add(item);
		
		string unconfirmedUnlocksJson = JsonHelper.ToJson(unconfirmedUnlockedItems.ToArray());
		SecurePrefs.SetString(PREFS_KEY_UNCONFIRMED_UNLOCKS, unconfirmedUnlocksJson);

		unlockedItems.Add(item);
		SaveUnlocksToPrefs();
	}
	
	private static void SaveUnlocksToPrefs()
	{
		string json = JsonHelper.ToJson(unlockedItems.ToArray());
		SecurePrefs.SetString(PREFS_KEY_CACHED_UNLOCKS, json);
		SecurePrefs.Save();
	}

	private static void ClearUnconfirmedPurchasesAndUnlocks()
	{
		// Assumes both unconfirmed lists are loaded; its only caller runs after
		// SyncOfflinePurchasesAndUnlocks has loaded them.
		unconfirmedNonConsumablePurchases.Clear();
		unconfirmedUnlockedItems.Clear();
		SecurePrefs.SetString(PREFS_KEY_UNCONFIRMED_PURCHASES, "[]");
		SecurePrefs.SetString(PREFS_KEY_UNCONFIRMED_UNLOCKS, "[]");
		SecurePrefs.Save();
	}
	
	public static void SyncOfflinePurchasesAndUnlocks(bool showMessageOnSuccess)
	{
		showSyncMessageOnSuccess = showMessageOnSuccess;
		
		LoadUnconfirmedUnlocksAndPurchases();
		
		// The arrays are copies, so the posted data stays fixed while the request is pending.
		string[] purchases = unconfirmedNonConsumablePurchases.ToArray();
		string[] unlocks = unconfirmedUnlockedItems.ToArray();
		int currencyCount = Currency.GetLocalCurrencyCount();
		
		bool needsSyncing = purchases.Length > 0 || unlocks.Length > 0 || currencyCount > 0;
		if (needsSyncing)
		{
			if (showMessageOnSuccess)
			{
				StatusDialog.Show("Syncing Data...");
			}
			else
			{
				StatusDialog.Show("Syncing Purchases...");
			}
			
			// The payload is laid out as name, value pairs for purchases, currency and unlocks.
			object[] dataToPost = new object[]{ "purchases", purchases, "currency", currencyCount, "unlocks", unlocks };
			string json = JsonHelper.createFromArray(dataToPost);
			Server.Post("users/syncofflinepurchases", json, OnSyncPurchasesRequestComplete);
		}
		else
		{
			// With nothing to post, the cached lists are still refreshed from the logged-in user.
			SyncToServerUserData();
		}
	}
	
	private static void OnSyncPurchasesRequestComplete(string text, int status, bool timeout)
	{
		StatusDialog.Close();
		
		if (status != Server.HTTP_OK)
		{
			string label = showSyncMessageOnSuccess ? "purchases and coins" : "data";
			string subtext = string.Format("Error syncing {0} with Edge of the World servers.\n\n" +
				"Would you like to retry?\n", label);
			
			MessageBox.Create("Error!", subtext, MessageBox.MessageBoxStyle.RetryCancel, MessageBoxErrorCallback);
		}
		else
		{
			// On success the server's user data is parsed first, then local coins and both queues
			// are cleared and the cached lists are replaced.
			Server.ParseUserData(text, false);
				
			Currency.ClearLocalCount();
			ClearUnconfirmedPurchasesAndUnlocks();
			SyncToServerUserData();
			
			if (showSyncMessageOnSuccess)
			{
				MessageBox.Create("Note!", "Your offline purchases and coins have been synced with this account.");
			}
		}
	}
	
	private static void MessageBoxErrorCallback(int option)
	{
		// Any option other than Retry ends the sync, and the unconfirmed data stays queued for a
		// later call.
		bool retry = option == (int) MessageBox.MBButton.Retry;
		if (retry)
		{
			SyncOfflinePurchasesAndUnlocks(showSyncMessageOnSuccess);
		}
	}
	
	private static void SyncToServerUserData()
	{
		// While offline, the cached lists are left as they are.
		if (!Server.IsLoggedIn)
		{
			return;
		}
		
		// Null server arrays become empty ones, so the cached lists are cleared rather than left
		// stale.
		string[] nonConsumablePurchasesList = Server.localUser.iap_purchases ?? new string[0];
		string[] unlocksList = Server.localUser.purchases ?? new string[0];
		
		nonConsumablePurchases = new List<string>(nonConsumablePurchasesList);
		unlockedItems = new List<string>(unlocksList);
		
		SavePurchasesToPrefs();
		SaveUnlocksToPrefs();
	}
}
