using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// PlayerPrefs with a tamper check: each value is stored as it is under its key, and a keyed hash
/// of key and value under a second key. A value whose hash does not match reads as the default.
/// </summary>
public static class SecurePrefs
{
	private const string HASH_SUFFIX = "_hash";

	private static string Hash(string key, string value)
	{
		byte[] secret = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);
		using (HMACSHA256 hmac = new HMACSHA256(secret))
		{
			return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(key + "\n" + value)));
		}
	}

	public static string GetString(string key, string defaultValue = "")
	{
		if (!PlayerPrefs.HasKey(key))
			return defaultValue;

		string value = PlayerPrefs.GetString(key);
		return PlayerPrefs.GetString(key + HASH_SUFFIX) == Hash(key, value) ? value : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(key + HASH_SUFFIX, Hash(key, value));
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		int value;
		return int.TryParse(GetString(key, null), out value) ? value : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString());
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.DeleteKey(key + HASH_SUFFIX);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
