/// <summary>
/// Contract for a push notification backend: setup, registration with a PushNotificationManager,
/// badge reset, per-frame update, resume handling and server token paths.
/// </summary>
public interface IPushNotificationProvider
{
	void Init();
	void RegisterForPushNotifications( PushNotificationManager instance );
	void UnregisterForPushNotifications( PushNotificationManager instance );
	void ResetLocalBadgeCount();
	void Update(bool wasPausedOrStopped);
	void OnApplicationResume();
	bool HasRemoteNotify ();
	string ServerUpdateTokenPath();
	string ServerRemoveTokenPath();
}
