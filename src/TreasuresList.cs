using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A list of all the currencies that can be purchased with real money.
/// </summary>
public class TreasuresList : GenericStaticList<TreasuresList, TreasureDefinition>
{
    /// <summary>
    /// Registers the resource path where treasure prefabs are loaded.
    /// </summary>
    static TreasuresList()
    {
        ResourceLookup.register<TreasuresList>("prefabs/treasures");
    }

    public static List<TreasureDefinition> Treasures
    {
        get { return GenericStaticList<TreasuresList, TreasureDefinition>.Instance.list; }
    }
	
	/// <summary>
	/// Throws InvalidOperationException when no treasure matches, rather than returning null.
	/// </summary>
	public static TreasureDefinition GetTreasureForIdentifier(string identifier)
	{
		return Treasures.First(item => item.productIdentifier == identifier);
	}
}
