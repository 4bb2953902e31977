using UnityEngine;

/// <summary>
/// Keeps the ads flag in PlayerPrefs and drives the ad provider. Ads are never shown on the first
/// run; the check runs again on each later return to the menu.
/// </summary>
public static class AdHelper
{
	private const string PREFS_KEY_ADS_ENABLED = "ads_enabled";

	private static IAdProvider provider;
	private static bool firstRun;

	public static bool AdsEnabled
	{
		get { return PlayerPrefs.GetInt(PREFS_KEY_ADS_ENABLED, 1) == 1; }
		set
		{
			PlayerPrefs.SetInt(PREFS_KEY_ADS_ENABLED, value ? 1 : 0);
			PlayerPrefs.Save();
			if (provider != null)
				provider.Init(value);
		}
	}

	public static void Preload(bool isFirstRun)
	{
		firstRun = isFirstRun;
		provider = new AdProviderStandIn();
		provider.Init(AdsEnabled);
	}

	/// <summary>True when an ad was shown.</summary>
	public static bool CheckShouldShowAd()
	{
		if (provider == null || firstRun || !AdsEnabled)
			return false;
		return provider.TryShowAd();
	}
}
