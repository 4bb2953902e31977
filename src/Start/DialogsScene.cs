using UnityEngine;

public static class DialogsScene
{
	public static void Build()
	{
	}
}
