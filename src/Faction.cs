/*
 * Defines the faction list loaded from the prefabs/factions resource, where each faction carries
 * icons, voices, powerups and purchasable skins. A lookup by an unmatched or empty id falls back
 * to the faction at index 0, which is the unknown faction. A missing skin falls back to that
 * faction's first skin. A faction's position in the list is its Index.
 */
using System.Collections.Generic;
using UnityEngine;

public class FactionList : GenericStaticList<FactionList, Faction> {

    public static List<Faction> Factions {
        get { return Instance.list; }
    }

    public static Faction UnknownFaction {
        get {
            return Factions[Faction.UNKNOWN_FACTION];
        }
    }

    /// <summary>
    /// Registers the resource path with ResourceLookup before any static member of the list is
    /// used.
    /// </summary>
    static FactionList() {
        ResourceLookup.register<FactionList>("prefabs/factions");
    }

    public static Faction GetFactionById(string id) {
        // A null or empty id returns the unknown faction without logging; only a non-empty id that
        // matches no faction logs an error.
        if (string.IsNullOrEmpty(id)) {
            return FactionList.UnknownFaction;
        }

        // Search for it.
        foreach (var faction in Instance.list) {
            if (faction.serializedName == id) {
                return faction;
            }
        }

        // Invalid id, must be defaulting to Unknown or is an old 
		// one that no longer exists.
        Debug.LogError("Invalid faction id (" + id + ") provided!");
        return FactionList.UnknownFaction;
    }
}

public class Faction : PurchasableBaseDefinition
{
    public const int UNKNOWN_FACTION = 0;
    public Texture2D iconShipPage;
    public Texture2D logo;

    public List<FactionSkin> skins;
    public VoiceSet voices;
    
    public PowerupDefinition powerup;
    public PowerupDefinition powerupPassive;

    public override bool IsLocked {
        get {
            return false;
        }
    }

    public bool IsUnknownFaction {
        get {
            return (this.Index == UNKNOWN_FACTION);
        }
    }

    public int Index {
        get {
            // This is a linear search of the list, and a faction not in the list gets -1.
            return FactionList.Factions.IndexOf(this);
        }
    }

    public Texture2D Logo {
        get { return this.logo; }
    }

    public VoiceSet Voices {
        get { return this.voices; }
    }
	
	protected override string GetSerializePrefix()
	{
		// Feeds KeyName, e.g. a serializedName of "x" becomes "faction_x".
		return "faction_";
	}
	
	
    public FactionSkin GetSkinById(string id) {
        foreach (var skin in this.skins) {
            if (skin.serializedName == id) {
                return skin;
            }
        }

        Debug.LogError("Invalid skin id (" + id + ") provided for faction: " + this.serializedName);
        // This fallback needs the unknown faction to have at least one skin.
        return FactionList.UnknownFaction.skins[0];
    }
}

public class FactionSkin : PurchasableBaseDefinition
{
    public Texture2D icon;
    public GameObject meshPrefab;

    protected override string GetSerializePrefix()
	{
		return "skin_";
	}
}
