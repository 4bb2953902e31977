using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A list of all the consumables that can be used.
/// </summary>
public class ConsumablesList : GenericStaticList<ConsumablesList, ConsumableDefinition>
{
    /// <summary>
    /// Registers the resource path where consumable prefabs are loaded.
    /// </summary>
    static ConsumablesList()
    {
        ResourceLookup.register<ConsumablesList>("prefabs/consumables");
    }

    /// <summary>
    /// The shared list, loaded from that resource path.
    /// </summary>
    public static List<ConsumableDefinition> Consumables
    {
        get { return GenericStaticList<ConsumablesList, ConsumableDefinition>.Instance.list; }
    }
}
