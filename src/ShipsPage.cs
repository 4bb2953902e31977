/*
 * Builds one item per faction, skipping the unknown faction, in the table during preload, then
 * deactivates the page. Items refresh their buttons whenever game data arrives, from Awake until
 * destruction. Clicking skins on an item switches to the skin panel's parent, lays out that
 * faction, and plays a random view-skins voice half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipsPage : MainNavPage
{
	public UITable table;
	public GameObject itemPrefab;
	public SkinSelectList skinPanel;
	
	List<ShipsPageItem> shipsPageItems = new List<ShipsPageItem>();
	
	void Awake()
	{
		Server.onGameDataReceived += GameDataUpdated;
	}
	
	void OnDestroy()
	{
		Server.onGameDataReceived -= GameDataUpdated;
	}
	
	void GameDataUpdated()
	{
		foreach(ShipsPageItem shipItem in shipsPageItems)
		{
			shipItem.UpdateButton();
		}
	}
	
	public override void OnPreLoad()
	{
		int childIdx = 0;
		
		foreach (Faction faction in FactionList.Factions)
		{
			if (faction.IsUnknownFaction)
				continue;
			
			GameObject itemObject = Instantiate(itemPrefab) as GameObject;
			
			ShipsPageItem shipPageItem = itemObject.GetComponent<ShipsPageItem>();
			shipPageItem.LayoutForFaction(this, faction);
			
			shipsPageItems.Add( shipPageItem );
			
			// The counter advances only for shown factions, so the "00", "01" name prefixes have
			// no gaps.
			itemObject.name = childIdx.ToString("00") + itemObject.name;
			itemObject.transform.parent = table.transform;
			itemObject.transform.localPosition = Vector3.zero;
			itemObject.transform.localScale = Vector3.one;
			
			childIdx++;
		}
		
		table.Reposition();
		
		// Built while active, then hidden until navigation shows it.
		gameObject.SetActiveRecursively(false);
	}
	
	public void OnClickSkins(Faction faction)
	{	
		MainMenu.Transition(skinPanel.transform.parent.gameObject);
		skinPanel.LayoutForFaction(faction);
		
		// Run on skinPanel so the delayed voice does not depend on this page staying active.
		skinPanel.StartCoroutine(PlayVoice(faction));
	}
	
	private IEnumerator PlayVoice(Faction faction)
	{
		yield return new WaitForSeconds(0.5f);
		AudioClip audioClip = faction.voices.ViewSkins.GetRandomSound();
        Utility.PlayVoice(audioClip);
	}
	
}
