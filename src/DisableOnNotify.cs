/*
 * Deactivates its GameObject and all its children whenever the chosen notification is posted; it
 * listens from Awake until OnDestroy.
 */
using UnityEngine;

public class DisableOnNotify : MonoBehaviour
{
	public NotificationType NotifyType;

	void Awake ()
	{
		NotificationCenter.AddListener(OnNotify, NotifyType);
	}

	void OnDestroy ()
	{
		NotificationCenter.RemoveListener(OnNotify, NotifyType);
	}

	void OnNotify (Notification note)
	{
		gameObject.SetActiveRecursively(false);
	}
}
