// A scroll list with one selected item.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays out the active children of listParent in a row and keeps one of them selected. A click on
/// an item selects it and reports it through selectionChangeDelegate, also when it was already
/// selected.
/// </summary>
public class SingleSelectScrollList : MonoBehaviour
{
	public delegate void SelectionChangeDelegate(GameObject selection);
	
	// The items are the children of this object; inactive ones are left out of the layout.
	public GameObject listParent;
	// Distance between the centres of two neighbouring items.
	public float itemSpacing = 120f;
	// Lays the items out top to bottom instead of left to right.
	public bool vertical = false;
	// Optional: moved onto the selected item to show which one it is.
	public GameObject selectionMarker;
	
	public SelectionChangeDelegate selectionChangeDelegate;
	
	private GameObject selectedItem;
	
	public GameObject SelectedItem
	{
		get { return selectedItem; }
	}
	
	/// <summary>
	/// Places the active items in order and makes each one report its clicks here. The selected
	/// item stays selected while it is still active, otherwise the first item is selected. The
	/// selection is then reported, even when it did not change.
	/// </summary>
	public void LayoutWidgets()
	{
		List<GameObject> items = ActiveItems();
		
		for (int i = 0; i < items.Count; i++)
		{
			GameObject item = items[i];
			item.transform.localPosition = vertical ? new Vector3(0f, -i * itemSpacing, 0f) : new Vector3(i * itemSpacing, 0f, 0f);
			
			// NGUI sends the click to the item, and the button message passes the item on to
			// OnItemClicked.
			UIButtonMessage message = item.GetComponent<UIButtonMessage>();
			if (message == null)
			{
				message = item.AddComponent<UIButtonMessage>();
			}
			message.target = gameObject;
			message.functionName = "OnItemClicked";
		}
		
		if (selectedItem == null || !items.Contains(selectedItem))
		{
			selectedItem = (items.Count > 0 ? items[0] : null);
		}
		PlaceMarker();
		
		if (selectedItem != null)
		{
			ReportSelection();
		}
	}
	
	/// <summary>
	/// Selects an item without reporting it; the next LayoutWidgets keeps and reports it.
	/// </summary>
	public void SelectItem(GameObject item)
	{
		selectedItem = item;
		PlaceMarker();
	}
	
	/// <summary>
	/// Called by the button message of an item when it is clicked. Objects that are not active
	/// items of this list are ignored.
	/// </summary>
	public void OnItemClicked(GameObject item)
	{
		if (item == null || listParent == null || item.transform.parent != listParent.transform || !item.activeSelf)
		{
			return;
		}
		
		selectedItem = item;
		PlaceMarker();
		ReportSelection();
	}
	
	private List<GameObject> ActiveItems()
	{
		List<GameObject> items = new List<GameObject>();
		foreach (Transform child in listParent.transform)
		{
			if (child.gameObject.activeSelf && child.gameObject != selectionMarker)
			{
				items.Add(child.gameObject);
			}
		}
		return items;
	}
	
	private void PlaceMarker()
	{
		if (selectionMarker == null)
		{
			return;
		}
		
		if (selectedItem == null)
		{
			selectionMarker.SetActive(false);
			return;
		}
		
		selectionMarker.transform.parent = selectedItem.transform;
		selectionMarker.transform.localPosition = Vector3.zero;
		selectionMarker.SetActive(true);
	}
	
	private void ReportSelection()
	{
		if (selectionChangeDelegate != null)
		{
			selectionChangeDelegate(selectedItem);
		}
	}
}
