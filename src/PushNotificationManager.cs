using UnityEngine;

public class PushNotificationManager : MonoBehaviour {

	private static PushNotificationManager instance = null;

	private static bool notifiesEnabled = true;
	private const string PREFS_KEY_NOTIFIES = "settings_push_notify_enabled";

	private static bool hasRequestedRegistration = false;

	private static string deviceToken = string.Empty;

	private static bool wasPausedOrStopped = true;

	private static IPushNotificationProvider provider;
	private static IPushNotificationProvider PushNotifyProvider
	{
		get
		{
			if (provider == null) CreateProvider();
			return provider;
		}
	}

	public static bool HasRemoteNotify
	{
		get
		{
			return PushNotifyProvider.HasRemoteNotify();
		}
	}

	public static bool NotificationsEnabled
	{
		get { return notifiesEnabled; }
		set
		{
			if (notifiesEnabled == value) return;

			notifiesEnabled = value;
			PlayerPrefs.SetInt(PREFS_KEY_NOTIFIES, notifiesEnabled ? 1 : 0);
			PlayerPrefs.Save();

			if (notifiesEnabled)
			{
				// re-register
				PushNotifyProvider.RegisterForPushNotifications(instance);
			}
			else
			{
				// clear the token
				deviceToken = string.Empty;

				// un-register
				PushNotifyProvider.UnregisterForPushNotifications(instance);

				// remove device token from server
				RemoveUserDeviceToken();
			}
		}
	}

	private static void CreateProvider ()
	{
		#if UNITY_IPHONE

		provider = new PushNotificationProviderIPhone();

		#elif UNITY_ANDROID

		provider = new PushNotificationProviderAndroid();

		#else
		
		provider = new PushNotificationProviderEmpty();

		#endif
	}

	public static void Init ()
	{
		GameObject go = new GameObject("PushNotificationManager");
		instance = go.AddComponent<PushNotificationManager>();
		DontDestroyOnLoad(instance);

		PushNotifyProvider.Init();

		// load settings enabled from prefs
		notifiesEnabled = PlayerPrefs.GetInt(PREFS_KEY_NOTIFIES, 1) == 1;
	}

	void OnApplicationPause (bool paused)
	{
		wasPausedOrStopped = true;
		if (!paused) PushNotifyProvider.OnApplicationResume();
	}

	void Update ()
	{
		PushNotifyProvider.Update(wasPausedOrStopped);
		wasPausedOrStopped = false;
	}

	public static void RegisterForNotifications (string userId)
	{
		if (!notifiesEnabled)
		{
			return;
		}

		if (hasRequestedRegistration)
		{
			// update user device token
			UpdateUserDeviceToken();
		}
		else
		{
			hasRequestedRegistration = true;
			PushNotifyProvider.RegisterForPushNotifications(instance);
		}
	}

	public static void ResetLocalBadgeCount ()
	{
		PushNotifyProvider.ResetLocalBadgeCount();
	}

	public static void DeviceTokenRegistered (string token)
	{
		// set device token immediately to check in UpdateUserDeviceToken
		deviceToken = token;

		if (Server.IsLoggedIn)
		{
			UpdateUserDeviceToken();
		}
	}

	public static void DeviceTokenUnregistered ()
	{
	}

	private static void UpdateUserDeviceToken ()
	{
		if (!notifiesEnabled)
		{
			return;
		}

		if (string.IsNullOrEmpty(deviceToken))
		{
			return;
		}

		DeviceInfo.DeviceInformation deviceInfo = DeviceInfo.GetDeviceInfo();
		string json = JsonHelper.createFromArray(new object[] { "token", deviceToken, "device", deviceInfo.id } );
		Server.Post(PushNotifyProvider.ServerUpdateTokenPath(), json, OnUpdateTokenRequestComplete);
	}

	private static void OnUpdateTokenRequestComplete (string text, int status, bool timeout)
	{
		Debug.Log(string.Format("OnUpdateTokenRequestComplete: {0}  {1}", status, text));
	}

	private static void RemoveUserDeviceToken ()
	{
		StatusDialog.Show("Disabling Notifies...");

		DeviceInfo.DeviceInformation deviceInfo = DeviceInfo.GetDeviceInfo();
		string json = JsonHelper.createFromArray(new object[] { "device", deviceInfo.id } );
		Server.Post(PushNotifyProvider.ServerRemoveTokenPath(), json, OnRemoveTokenRequestComplete);
	}

	private static void OnRemoveTokenRequestComplete (string text, int status, bool timeout)
	{
		StatusDialog.Close();
	}
}
