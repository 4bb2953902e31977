using UnityEngine;

public static class GameLevelScene
{
	public static void Build()
	{
	}
}
