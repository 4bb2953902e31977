/*
 * Keeps a fixed pool of news item objects that are built once and parked under an inactive parent.
 * The first items are filled from Server.newsEntries and moved into the table when news arrives,
 * or when the panel is shown and the server's latest item differs from the one last laid out. News
 * is marked read only while the panel is visible. lastNewsItem records which server state the
 * current layout reflects.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewsPage : MainNavPage
{
	public UITable table;
	public Transform inactiveParent;
	public GameObject itemPrefab;

	/// <summary>
	/// Pool built in OnPreLoad; item i displays entry i, and items are reused rather than recreated
	/// on each layout.
	/// </summary>
	private List<GameObject> children = new List<GameObject>();
	public int maxNewsItems = 10;
	/// <summary>
	/// Holds -1 until the first layout records Server.LastNewsItem.
	/// </summary>
	private int lastNewsItem = -1;
	
	public override void OnPreLoad()
	{
		Server.onNewsReceived += OnNewsReceived;
		
		for (int i=0; i<maxNewsItems; i++)
		{
			GameObject item = Instantiate(itemPrefab) as GameObject;
			item.name = i.ToString("00") + item.name;
			item.transform.parent = inactiveParent;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			EnableNewsItem(item, false);
			
			children.Add(item);
		}
		
		// News that arrived before this page loaded is laid out here; later arrivals go through
		// OnNewsReceived.
		if (Server.newsEntries != null)
			LayoutNewsItems();
		
		// for some reason this is needed for the news panel children to receive touch
		gameObject.SetActiveRecursively(gameObject.activeSelf);
	}
	
	void OnDestroy()
	{
		Server.onNewsReceived -= OnNewsReceived;
	}
	
	private void OnShowPanel()
	{
		panelActive = true;
		
		// When news has never arrived, the query's reply reaches OnNewsReceived, which marks it
		// read because panelActive is already true.
		if (!Server.hasReceivedNews)
		{
			Server.QueryNewsEntries();
		}
		else
		{
			if (Server.LastNewsItem != lastNewsItem)
				LayoutNewsItems();
			
			Server.NewsRead();
		}
	}
	
	private void OnHidePanel()
	{	
		panelActive = false;
	}
	
	private void OnNewsReceived()
	{
		LayoutNewsItems();
		
		if (panelActive)
			Server.NewsRead();
	}
	
	private bool panelActive = false;
	
	private void EnableNewsItem(GameObject item, bool enable)
	{
		// Parenting decides visibility in the list: under the table it is positioned by
		// Reposition, under inactiveParent it is out of the layout.
		item.transform.parent = (enable ? table.transform : inactiveParent);
		
		Utility.EnableWidgetsNGUI(item, enable);
	}
	
	/// <summary>
	/// Entries past maxNewsItems are dropped. Items beyond the entry count are hidden.
	/// </summary>
	private void LayoutNewsItems()
	{
		if (children.Count <= 0)
			return;
		
		int n = Server.newsEntries.Length;
		for (int i=0; i<n && i < maxNewsItems; i++)
		{
			NewsEntry entry = Server.newsEntries[i];
			GameObject item = children[i];
			
			EnableNewsItem(item, true);
			// The flag alternates by row, true for entries 0, 2, 4 and so on.
			item.GetComponent<NewsMessage>().LayoutForNewsEntry(entry, i % 2 == 0);
		}
		// Example: 3 entries and 10 items show items 0 to 2 and hide 3 to 9; when the entry count
		// is at least the pool size, nothing is hidden.
		for (int i=n; i<children.Count; i++)
			EnableNewsItem(children[i], false);
		
		lastNewsItem = Server.LastNewsItem;
		
		table.Reposition();
	}
	
}
