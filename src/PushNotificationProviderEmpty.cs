/*
 * Push notification provider used on platforms that are neither iPhone nor Android: every call
 * does nothing, HasRemoteNotify reports false and both server paths are empty strings.
 */
using UnityEngine;

public class PushNotificationProviderEmpty : IPushNotificationProvider
{
	public void Init () {}
	public void RegisterForPushNotifications (PushNotificationManager instance) {}
	public void UnregisterForPushNotifications (PushNotificationManager instance) {}
	public void ResetLocalBadgeCount () {}
	public void Update (bool wasPausedOrStopped) {}
	public void OnApplicationResume () {}
	public bool HasRemoteNotify () { return false; }
	public string ServerUpdateTokenPath () { return string.Empty; }
	public string ServerRemoveTokenPath () { return string.Empty; }
}
