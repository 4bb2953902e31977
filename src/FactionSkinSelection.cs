/*
 * Pairs a faction with one of its skins as a value-like selection. A selection can be built empty,
 * copied from another, looked up by serialized ids, or picked by list indexes. Equality compares
 * the two references. The hash code is built from those same references, so equal selections hash
 * alike.
 */
using UnityEngine;

public class FactionSkinSelection
{
    public Faction faction;
    public FactionSkin skin;

    public FactionSkinSelection( )
    {
        this.faction = null;
        this.skin = null;
    }

    public FactionSkinSelection( FactionSkinSelection skinSelection )
    {
        this.faction = skinSelection.faction;
        this.skin = skinSelection.skin;
    }

    public FactionSkinSelection( string factionId, string skinId )
    {
        this.faction = FactionList.GetFactionById( factionId );
        // If the faction lookup yields null, this line throws a NullReferenceException instead of
        // leaving a half-empty selection.
        this.skin = this.faction.GetSkinById( skinId );
    }

    public FactionSkinSelection( int factionIndex, int skinIndex )
    {
        // Both indexes must be in range for the faction list and for that faction's skins.
        this.faction = FactionList.Factions[ factionIndex ];
        this.skin = this.faction.skins[ skinIndex ];
    }

    #region  Properties

    public string FactionId
    {
        get
        {
            if ( this.faction == null )
            {
                // An empty string stands for an unset part, so the id properties also work on a
                // selection made with the parameterless constructor.
                return string.Empty;
            }

            return this.faction.serializedName;
        }
    }

    public string SkinId
    {
        get
        {
            if ( this.skin == null )
            {
                return string.Empty;
            }

            return this.skin.serializedName;
        }
    }

    public int SkinIndex
    {
        get
        {
            // Unlike the id properties, this assumes a faction is set. The position comes from
            // that faction's skin list and is not stored.
            return this.faction.skins.IndexOf( this.skin );
        }
    }

    public bool IsAvailableForCurrentPlayer
    {
        get
        {
            // Both parts must be set, and a lock on either one makes the pair unavailable.
            return !this.faction.IsLocked && !this.skin.IsLocked;
        }
    }

    #endregion

    #region  System.Object

    public override bool Equals( object obj )
    {
        // A non-matching object becomes null through the as cast and so compares unequal.
        return this.Equals( obj as FactionSkinSelection );
    }

    public bool Equals( FactionSkinSelection other )
    {
        if ( object.ReferenceEquals( other, null ) )
        {
            return false;
        }

        if ( object.ReferenceEquals( this, other ) )
        {
            return true;
        }

        return ( this.faction == other.faction && this.skin == other.skin );
    }

    /// <summary>
    /// Equal selections give equal hashes. For example, faction index 2 with skin position 3 gives
    /// 2 ^ 3 = 1, and an empty selection gives -1 ^ -1 = 0.
    /// </summary>
    public override int GetHashCode()
    {
        // get first part of hash code from faction index
        int factionIndex = ( this.faction != null ? this.faction.Index : -1 );

        // get second part of hash code from skin index
        int skinIndex = ( this.faction != null ? this.faction.skins.IndexOf( this.skin ) : -1 );

        // resulting hash code is the XOR of the two indexes
        return factionIndex ^ skinIndex;
    }

    #endregion

    #region  Operators

    /// <summary>
    /// A null left side is handled here, so Equals is never called on null.
    /// </summary>
    public static bool operator ==( FactionSkinSelection lhs, FactionSkinSelection rhs )
    {
        // check if both arguments are null
        if ( object.ReferenceEquals( lhs, null ) )
        {
            // return true if rhs is also null
            if ( object.ReferenceEquals( rhs, null ) )
            {
                return true;
            }

            // else return false
            return false;
        }

        // use Equals() to compare objects
        return lhs.Equals( rhs );
    }

    public static bool operator !=( FactionSkinSelection lhs, FactionSkinSelection rhs )
    {
        // just invert the result of ==
        return !( lhs == rhs );
    }

    #endregion
}
