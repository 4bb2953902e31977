/*
 * Holds the game configuration and store prices, and turns the price arrays into lookups keyed by
 * item name. ValidateValues must run after the public fields are filled: it replaces unusable game
 * limits with defaults and builds the dictionaries that the two cost getters read, so until it
 * runs every cost lookup misses.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class GlobalGameData {
	public string _id;
    public string version;
    public string serverUrl;
    public string serverUrlTest;
    
    public struct GameData {
        public bool purchasingEnabled;  
        public int maxActiveGamesDefault;
        public int maxActiveGamesUpgrade;
    }
    
    public struct StoreItem {
        public string item;
        public int cost;
    }
    
    public struct StoreData {
        public StoreItem[] consumables;
        public StoreItem[] nonconsumables;
    }
    
    public GameData gameData;
    public StoreData storeData;

    private Dictionary<string, StoreItem> consumableDictionary = new Dictionary<string, StoreItem>();
    private Dictionary<string, StoreItem> nonconsumableDictionary = new Dictionary<string, StoreItem>();
    
    /// <summary>
    /// A non-positive limit, including an unset zero, becomes 10 for the default and 30 for the
    /// upgrade.
    /// </summary>
    public void ValidateValues() {
        if (gameData.maxActiveGamesDefault <= 0) {
            gameData.maxActiveGamesDefault = 10;
        }
        if (gameData.maxActiveGamesUpgrade <= 0) {
            gameData.maxActiveGamesUpgrade = 30;
        }
        
        RebuildStoreData();
    }
    
    private void RebuildStoreData() {
        // A null or empty array skips the rebuild, so the previous entries stay. A duplicate item
        // name keeps the last entry.
        if (storeData.consumables != null && storeData.consumables.Length > 0) {
            consumableDictionary.Clear();
            foreach (StoreItem item in storeData.consumables) {
                consumableDictionary[item.item] = item;
            }
        }
        
        if (storeData.nonconsumables != null && storeData.nonconsumables.Length > 0) {
            nonconsumableDictionary.Clear();
            foreach (StoreItem item in storeData.nonconsumables) {
                nonconsumableDictionary[item.item] = item;
            }
        }
    }
    
    /// <summary>
    /// A missing key logs an error and yields a cost of 0 rather than throwing.
    /// </summary>
    public int GetConsumableCost(string key) {
        if (consumableDictionary.ContainsKey(key)) {
            return consumableDictionary[key].cost;
        }
        else {
            Debug.LogError("No price data for consumable: " + key);
            return 0;
        }
    }
    
    public int GetNonConsumableCost(string key) {
        if (nonconsumableDictionary.ContainsKey(key)) {
            return nonconsumableDictionary[key].cost;
        }
        else {
            Debug.LogError("No price data for nonconsumable: " + key);
            return 0;
        }
    }
}
