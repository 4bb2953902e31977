/*
 * Builds a toggle row for each of four settings (sounds, music, voices, quality) under the table
 * once during preload, then lays out the table.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsPage : MainNavPage
{
	public UITable table;
	public GameObject settingsPrefab;
	
	public override void OnPreLoad()
	{	
		// Prefixes start at 01 and follow list order: "01" through "04".
		int childIdx = 1;
		
		List<SettingsToggle.SettingType> settings = GetSettingsForPlatform();
		foreach (SettingsToggle.SettingType type in settings)
		{
			string prefix = childIdx.ToString("00");
			GameObject obj = SpawnPrefab(settingsPrefab, prefix);
			obj.GetComponent<SettingsToggle>().SetupForSettingType(type);
			childIdx++;
		}
		
		table.Reposition();
	}
	
	private GameObject SpawnPrefab(GameObject prefab, string prefix)
	{
		GameObject newObj = Instantiate(prefab) as GameObject;
		newObj.name = prefix + newObj.name;
		// Position and scale are reset after parenting so rows sit at the table's origin with unit
		// scale before Reposition.
		newObj.transform.parent = table.transform;
		newObj.transform.localPosition = Vector3.zero;
		newObj.transform.localScale = Vector3.one;
		return newObj;
	}

	private List<SettingsToggle.SettingType> GetSettingsForPlatform()
	{
		return new List<SettingsToggle.SettingType> {
			SettingsToggle.SettingType.Sounds,
			SettingsToggle.SettingType.Music,
			SettingsToggle.SettingType.Voices,
			SettingsToggle.SettingType.Quality
		};
	}
}
