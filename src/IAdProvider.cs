/// <summary>
/// Contract for an ad backend: setup, resume handling and trying to show an ad.
/// </summary>
public interface IAdProvider 
{
	void Init(bool adsEnabled);
	void OnAppResume(bool adsEnabled);
	bool TryShowAd();
}
