/*
 * Keeps each faction's next free-play time in UTC, cached in memory and stored in local prefs
 * under a per-faction key. Setting a time pushes it seven days ahead and can also record it as
 * unconfirmed. When logged in, SyncToServerUserData either posts all unconfirmed times to the
 * server or, if there are none, replaces local times with those in the server's user data. After a
 * successful post the unconfirmed records are removed and server data is applied. Both caches load
 * lazily from prefs on first use.
 */
using UnityEngine;
using System.Collections.Generic;

public static class OfflineFactionFreePlay
{
	/// <summary>
	/// Guards the one-time load; after that the dictionary is never reloaded from prefs.
	/// </summary>
	private static bool hasLoadedTimes = false;
	private static Dictionary<string,System.DateTime> freePlayTimes = new Dictionary<string, System.DateTime>();
	
	private static bool hasLoadedUnconfirmedTimes = false;
	private static Dictionary<string,System.DateTime> unconfirmedTimes = new Dictionary<string, System.DateTime>();
	
	private const string PREFS_KEY_PREFIX_FACTION = "free_play_";
	private const string PREFS_KEY_PREFIX_UNCONFIRMED = "free_unconfirmed_";

	public static System.DateTime GetNextFreePlayForFaction(string factionKey)
	{
		LoadTimes();
		
		// Throws KeyNotFoundException for a key that is not a loaded faction's serializedName.
		return freePlayTimes[factionKey];
	}
	
	public static void SetNextFreePlayTimeForFaction(Faction faction, bool needsConfirmWithServer)
	{
		LoadTimes();
		
		// Seven days from now in UTC, that is 168 hours later.
		System.DateTime nextTime = System.DateTime.UtcNow.AddDays(7.0);
		SetTimeForFaction(faction.serializedName, nextTime, true);
		
		if (needsConfirmWithServer) {
			LoadUnconfirmedTimes();
			TrackUnconfirmedTime(faction.serializedName, nextTime);
		}
	}
	
	public static void SyncToServerUserData()
	{
		if (!Server.IsLoggedIn) {
			return;
		}
		
		LoadTimes();
		LoadUnconfirmedTimes();
		
		// While unconfirmed times exist, server times are not applied until the post succeeds.
		if (HasUnconfirmedTimes()) {
			SendUnconfirmedTimesToServer();
		} else {
			ApplyServerUserData();
		}
	}
	
	private static string GetPrefsKeyForFaction(string faction)
	{
		return PREFS_KEY_PREFIX_FACTION + faction;
	}
	
	private static string GetUnconfirmedPrefsKeyForFaction(string faction)
	{
		return PREFS_KEY_PREFIX_UNCONFIRMED + faction;
	}

	private static void LoadTimes()
	{
		if (hasLoadedTimes) {
			return;
		}
		
		hasLoadedTimes = true;
		
		// Make sure we have an entry for everything.
		foreach (var faction in FactionList.Factions) {
			// A missing or unparsable stored time becomes the current UTC time.
			System.DateTime time = GetTimeForFaction(faction.serializedName);
			freePlayTimes.Add(faction.serializedName, time);
		}
	}
	
	private static System.DateTime GetUniversalTimeFromString(string dateString)
	{
		if (string.IsNullOrEmpty(dateString)) {
			return System.DateTime.UtcNow;
		}

		System.DateTime parsedTime;
		bool success = System.DateTime.TryParse(dateString, out parsedTime);
		if (!success) {
			return System.DateTime.UtcNow;
		}
		
		return parsedTime.ToUniversalTime();
	}
	
	private static System.DateTime GetTimeForFaction(string faction)
	{
		string key = GetPrefsKeyForFaction(faction);
		string dateString = PlayerPrefs.GetString(key);
		
		return GetUniversalTimeFromString(dateString);
	}
	
	private static void SetTimeForFaction(string faction, System.DateTime time, bool save)
	{
		time = time.ToUniversalTime();
		freePlayTimes[faction] = time;

		// Round-trip UTC format with seven fractional digits and a Z suffix, the same format sent
		// to the server.
		string dateString = time.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
		string key = GetPrefsKeyForFaction(faction);
		
		SecurePrefs.SetString(key, dateString);
		
		if (save) {
			SecurePrefs.Save();
		}
	}
	
	private static void TrackUnconfirmedTime(string faction, System.DateTime time)
	{
		time = time.ToUniversalTime();
		// Replaces any earlier unconfirmed time for the faction, so only the latest one is sent.
		if (unconfirmedTimes.ContainsKey(faction)) {
			unconfirmedTimes[faction] = time;
		} else {
			unconfirmedTimes.Add(faction, time);
		}
		
		string dateString = time.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
		string key = GetUnconfirmedPrefsKeyForFaction(faction);
		
		SecurePrefs.SetString(key, dateString);
		SecurePrefs.Save();
	}
		
	private static void LoadUnconfirmedTimes()
	{
		if (hasLoadedUnconfirmedTimes) {
			return;
		}
		
		hasLoadedUnconfirmedTimes = true;
		
		foreach (var faction in FactionList.Factions) {
			string dateString = GetUnconfirmedTimeForFaction(faction.serializedName);
			// Factions with no stored unconfirmed time get no entry, which keeps
			// HasUnconfirmedTimes false when nothing is pending.
			if (!string.IsNullOrEmpty(dateString)) {
				System.DateTime time = GetUniversalTimeFromString(dateString);
				unconfirmedTimes.Add(faction.serializedName, time);
			}
		}
	}
	
	private static string GetUnconfirmedTimeForFaction(string faction)
	{
		string key = GetUnconfirmedPrefsKeyForFaction(faction);
		string dateString = PlayerPrefs.GetString(key);
		
		return dateString;
	}

	private static bool HasUnconfirmedTimes()
	{
		return (unconfirmedTimes.Count > 0);
	}
	
	private static void ClearUnconfirmedTimes()
	{
		foreach (var pair in unconfirmedTimes) {
			string key = GetUnconfirmedPrefsKeyForFaction(pair.Key);
			SecurePrefs.DeleteKey(key);
		}
		
		// The prefs keys are deleted first, while the dictionary still lists which factions had
		// them.
		unconfirmedTimes.Clear();
	}
	
	private static void SendUnconfirmedTimesToServer()
	{
		int index = 0;
		int indexCount = unconfirmedTimes.Count;
		
		ServerUserInstance.FreePlayTime[] times = new ServerUserInstance.FreePlayTime[indexCount];
		
		foreach (var pair in unconfirmedTimes) {
			ServerUserInstance.FreePlayTime fpt = new ServerUserInstance.FreePlayTime();
			fpt.faction = pair.Key;
			fpt.nextTime = pair.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ");
			
			times[index] = fpt;
			
			index++;
		}
		
		List<object> fields = new List<object>();
		fields.Add("free_play_times");
		// A name followed by its value, the same list shape used for purchase requests.
		fields.Add(times);
		
		string jsonStr = JsonHelper.createFromArray(fields.ToArray());
		Server.Post("users/syncofflinefreeplay", jsonStr, OnSyncRequestComplete);
	}
	
	private static void OnSyncRequestComplete(string text, int status, bool timeout)
	{
		// On failure nothing is cleared, so the same times are posted again on the next sync.
		if (status == Server.HTTP_OK) {
			Server.ParseUserData(text, false);
			
			ClearUnconfirmedTimes();
			ApplyServerUserData();
		}
	}
	
	private static void ApplyServerUserData()
	{
		// Reset all times to have faction unlocked by default.
		foreach (var faction in FactionList.Factions) {
			// Passing false defers writing; the single Save at the end covers all entries.
			SetTimeForFaction(faction.serializedName, System.DateTime.UtcNow, false);
		}
		
		if (Server.localUser.faction_free_plays != null) {
			foreach (var fpt in Server.localUser.faction_free_plays) {
				System.DateTime time = GetUniversalTimeFromString(fpt.nextTime);
				SetTimeForFaction(fpt.faction, time, false);
			}
		}
		
		SecurePrefs.Save();
	}
}
