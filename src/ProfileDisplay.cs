/*
 * Shows the player's currency count, name and selected avatar icon. The selected avatar key lives
 * in PlayerPrefs. The last instance to run Awake is kept in a static field, so the static
 * OnUserDataUpdated can redraw its avatar. While enabled, it listens for currency changes and
 * draws the current count as soon as it is enabled.
 */
using UnityEngine;

public class ProfileDisplay : MonoBehaviour
{
	public UILabel labelCurrency;
	public UILabel labelPlayerName;
	public UITextureInstanced avatarIcon;
	private const string PREFS_KEY_AVATAR = "selected_avatar";
	private static ProfileDisplay instance;

	public static string SelectedAvatar
	{
		// Returns an empty string when no avatar has been stored yet.
		get { return PlayerPrefs.GetString(PREFS_KEY_AVATAR, string.Empty); }
		set { PlayerPrefs.SetString(PREFS_KEY_AVATAR, value); }
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void OnEnable()
	{
		Currency.countChangedDelegate += OnCurrencyCountChanged;
		OnCurrencyCountChanged(Currency.Count);

		avatarIcon.enabled = true;
		UpdateAvatar();
	}
	
	void OnDisable()
	{
		Currency.countChangedDelegate -= OnCurrencyCountChanged;
	}
	
	public void OnCurrencyCountChanged(int newCount)
	{
		labelCurrency.text = Currency.FormatCurrencyCount(newCount);
	}
	
	public static void OnUserDataUpdated()
	{
		instance.UpdateAvatar();
	}

	void UpdateAvatar()
	{
		labelPlayerName.text = Server.IsLoggedIn ? Server.localUser.username : string.Empty;
		string key = SelectedAvatar;
		Texture2D tex = AvatarList.GetTextureForKey(key);
		avatarIcon.SetTexture(tex);
		avatarIcon.enabled = true;
	}
}
