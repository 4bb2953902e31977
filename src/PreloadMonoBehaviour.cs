using UnityEngine;

/// <summary>
/// A component that MainMenu.PreLoadChildren prepares while the game boots, before the menu shows.
/// </summary>
public abstract class PreloadMonoBehaviour : MonoBehaviour
{
	public virtual void OnPreLoad()
	{
	}
}
