/*
 * Activates its GameObject when the chosen notification is posted, with all children or only the
 * object itself depending on Recursive; it listens from Awake until OnDestroy.
 */
using UnityEngine;

public class EnableOnNotify : MonoBehaviour
{
	public NotificationType NotifyType;
	public bool Recursive = true;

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
		if (Recursive)
		{
			gameObject.SetActiveRecursively(true);
		}
		else
		{
			gameObject.SetActive(true);
		}
	}
}
