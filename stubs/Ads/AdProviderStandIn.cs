// Ad service stand-in: implements the game's IAdProvider; never shows an ad and says so in the log.
using UnityEngine;

public class AdProviderStandIn : IAdProvider
{
	private bool adsEnabled;

	public void Init(bool adsEnabled)
	{
		this.adsEnabled = adsEnabled;
		Debug.Log("Ads: init, ads " + (adsEnabled ? "enabled" : "disabled"));
	}

	public void OnAppResume(bool adsEnabled)
	{
		this.adsEnabled = adsEnabled;
	}

	public bool TryShowAd()
	{
		Debug.Log("Ads: no ad shown (ad service stand-in" + (adsEnabled ? "" : ", ads disabled") + ")");
		return false;
	}
}
