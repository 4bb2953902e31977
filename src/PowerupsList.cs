using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A list of all the Powerups that can be given.
/// </summary>
public class PowerupsList : GenericStaticList<PowerupsList, PowerupDefinition>
{
    static PowerupsList()
    {
        // Registers the resource path where powerup prefabs are loaded for this list.
        ResourceLookup.register<PowerupsList>("prefabs/powerups");
    }

    public static List<PowerupDefinition> Powerups
    {
        get { return GenericStaticList<PowerupsList, PowerupDefinition>.Instance.list; }
    }
	
	/// <summary>
	/// Compares against the Unity object name, not displayName; returns null when nothing matches.
	/// </summary>
	public static PowerupDefinition GetPowerupByName(string name)
	{
		return Powerups.Find(powerup => powerup.name == name);
	}
}
