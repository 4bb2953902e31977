using UnityEngine;

public static class GameResources
{
	public static void Register()
	{
	}
}
