/*
 * Additively loads the level named in LevelToLoad at start, only during play inside the editor.
 */
using UnityEngine;

public class LoadSceneInEditor : MonoBehaviour {
	public string LevelToLoad;
	
	void Start () 
	{
		if (Application.isEditor && Application.isPlaying && LevelToLoad != string.Empty) 
		{
			Application.LoadLevelAdditive(LevelToLoad);
		}
	}
}
