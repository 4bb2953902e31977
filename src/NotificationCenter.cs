/*
 * A static publish-subscribe hub that keeps one multicast delegate per NotificationType in an
 * array, created on first use. PostNotification calls every delegate registered for the note's
 * type right away and passes each one the same Notification object.
 */
using UnityEngine;

public class Notification
{
	public NotificationType type;
	public object userInfo;

	public Notification(NotificationType type)
	{
		this.type = type;
	}

	public Notification(NotificationType type, object userInfo)
	{
		this.type = type;
		this.userInfo = userInfo;
	}
}

public class NotificationCenter
{
	private static NotificationCenter instance;
	/// <summary>
	/// One delegate slot per NotificationType value below TotalNotifications.
	/// </summary>
	private OnNotificationDelegate[] listeners = new OnNotificationDelegate[(int)NotificationType.TotalNotifications];

	private static NotificationCenter Instance
	{ 
		get
		{
			if (instance == null)
			{
				instance = new NotificationCenter();
			}

			return instance;
		}
	}

	public static void AddListener(OnNotificationDelegate newListenerDelegate, NotificationType type)
	{
		int index = (int)type;
		// Adding the same delegate twice registers it twice, so it runs twice per post and needs
		// two removals.
		Instance.listeners[index] += newListenerDelegate;
	}

	public static void RemoveListener(OnNotificationDelegate listenerDelegate, NotificationType type)
	{
		int index = (int)type;
		Instance.listeners[index] -= listenerDelegate;
	}

	public static void PostNotification(Notification note)
	{
		int index = (int)note.type;
		// A type with no listeners leaves its slot null, so posting that type does nothing.
		if (Instance.listeners[index] != null)
		{
			Instance.listeners[index](note);
		}
	}
}
