/*
 * Shows one child page: the stats page when logged in, the account-creation page otherwise. When
 * the user is not logged in but a session exists, the session is refreshed first. The layout is
 * rebuilt on every enable and on each login status change while enabled. Showing the panel syncs
 * pending offline purchases when logged in.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfilePage : MainNavPage
{
	public GameObject CreateAccountPrefab;
	public GameObject CreateAccountAndroidPrefab;
	public GameObject CreateAccountAndroidAmazonPrefab;
	public GameObject StatsPagePrefab;

	private void OnEnable()
	{
		Server.onLoginStatusChange += UpdateLayout;
		
		UpdateLayout();
	}
	
	private void OnDisable()
	{
		// careful, these observers are NOT cleared when a new level is loaded so check for memory leaks when adding new ones
		Server.onLoginStatusChange -= UpdateLayout;
	}
	
	private void OnLoggedOut(Notification note)
	{
		UpdateLayout();
	}
	
	private void UpdateLayout()
	{
		if (Server.IsLoggedIn)
		{
			LayoutLoggedIn();
		}
		else if (Server.HasSession)
		{
			// Any non-OK result, whatever the status, falls back to the logged-out layout.
			Server.RefreshSession(OnLoginRequestComplete);
		}
		else
		{
			LayoutLoggedOut();
		}
	}

	void OnLoginRequestComplete (string text, int status, bool timeout)
	{
		if (status != Server.HTTP_OK)
		{
			LayoutLoggedOut();
		}
		else
		{
			LayoutLoggedIn();
		}
	}
	
	void OnStatsRequestComplete(string text, int status, bool timeout)
	{
	}
	
    void LayoutLoggedOut()
	{
        RemoveAllChildren();
		createChildFromPrefab(CreateAccountAndroidPrefab);
	}
    void LayoutLoggedIn()
	{
        RemoveAllChildren();
		createChildFromPrefab(StatsPagePrefab);
	}
	
	void RemoveAllChildren()
    {
        // Children are collected first so the loop that detaches them does not iterate the
        // transform it is changing.
        List<Transform> children = new List<Transform>();
        foreach (Transform child in transform) {
            children.Add(child);
        }
        foreach (Transform child in children) {
			// Destroy takes effect only at the end of the frame, so detaching first keeps the old
			// page out of the hierarchy while the new one is added.
			child.parent = null;
            Destroy(child.gameObject);
        }
    }
	private GameObject createChildFromPrefab(GameObject prefab)
	{
		GameObject newObj = Instantiate(prefab) as GameObject;

		// The prefab's local scale is restored after reparenting, and the page is placed at this
		// object's origin.
		Vector3 scale = newObj.transform.localScale;
		newObj.transform.parent = gameObject.transform;
		newObj.transform.localScale = scale;
		newObj.transform.localPosition = Vector3.zero;
		return newObj;
	}
	
	private void OnShowPanel()
	{
		if (Server.IsLoggedIn && OfflinePurchaseCache.HasDataToSync)
		{
			OfflinePurchaseCache.SyncOfflinePurchasesAndUnlocks(true);
		}
	}
}
