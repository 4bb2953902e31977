/*
 * Defers destruction of objects: QueueForDestroy hides an object and reparents it under the single
 * registered instance, and returning to the main menu destroys every child gathered there.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoDestroyChildren : MonoBehaviour
{
	private static AutoDestroyChildren instance;

	void Awake()
	{
		instance = this;

		NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
	}


	void OnDestroy()
	{
		NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
	}


	public static void QueueForDestroy(GameObject obj)
	{
		obj.SetActive(false);
		obj.transform.parent = instance.transform;
	}


	void OnReturnMainMenu(Notification note)
	{
		// The children are copied out first so the transform is not changed while it is being
		// enumerated.
		List<GameObject> garbageList = new List<GameObject>();

		foreach (Transform child in this.transform)
		{
			garbageList.Add(child.gameObject);
		}

		foreach (GameObject g in garbageList)
		{
			Destroy(g);
		}
	}
}
