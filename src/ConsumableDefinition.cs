/*
 * Consumable item that shows its powerup's icon and is priced by server game data under its object
 * name.
 */
using UnityEngine;

/// <summary>
/// Defines a consumable item.
/// </summary>
public class ConsumableDefinition : MonoBehaviour
{
	public string displayName;
	public PowerupDefinition powerup;
	
	public Texture2D Icon
	{
		get { return this.powerup.icon; }
	}
	
	public int Cost
	{
		get
		{
			return Server.GlobalGameData.GetConsumableCost(this.name);
		}
	}
}
