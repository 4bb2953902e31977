/*
 * Requests each listed scene through Game.LoadLevel at start, queued during a game-level load.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadScenes : MonoBehaviour
{
	public List<string> LevelsToLoad = new List<string>();
	
	private void Start()
	{
		foreach( string level in LevelsToLoad )
		{
			Game.LoadLevel( level );
		}
	}
}
