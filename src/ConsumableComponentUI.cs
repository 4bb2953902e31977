using UnityEngine;

/// <summary>
/// Links a spawned consumable dialog entry back to its definition.
/// </summary>
public class ConsumableComponentUI : MonoBehaviour {
	
	// this component is set when a consumable object is instantiated for the dialog
	// this component knows which definition to refer to
	public ConsumableDefinition consumable;
}
