using UnityEngine;

public class TreasuresPage : MainNavPage
{
	public UITable table;
	public GameObject itemPrefab;
	public GameObject infoPrefab;
	public GameObject restorePurchasesPrefab;

	/// <summary>
	/// Each name gets a two-digit prefix: "00" for the info row, then "01", "02" and so on, the
	/// restore purchases row last. This keeps the names in list order. Hidden treasures do not use
	/// up a number.
	/// </summary>
	public override void OnPreLoad()
	{
		SpawnPrefab(infoPrefab, "00");
		
		int order = 1;
		
		foreach (var treasure in TreasuresList.Treasures)
		{
			if (treasure.hidden) { continue; }
			string id_prefix = (order++).ToString("00");
			GameObject go = SpawnPrefab(itemPrefab, id_prefix);
			
			TreasuresPageItem item = go.GetComponent<TreasuresPageItem>();
			item.LayoutForTreasure(treasure);
		}
		SpawnPrefab(restorePurchasesPrefab, order.ToString("00"));

		table.Reposition();
		// The page is built hidden and shown later.
		gameObject.SetActiveRecursively(false);
	}
	
	private GameObject SpawnPrefab(GameObject prefab, string prefix)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		obj.name = prefix + obj.name;
		obj.transform.parent = table.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		return obj;
	}
	
	void OnShowPanel()
	{
	}
}
