/*
 * Shows a fixed currency amount on a label at start; clicking only opens a "feature disabled"
 * message box.
 */
using UnityEngine;

public class AddCurrencyOnPress : MonoBehaviour
{
	public int amountToAdd;
	public UILabel label;
	
	// Use this for initialization
	void Start()
	{
		label.text = Currency.FormatCurrencyCount( amountToAdd );
	}

	void OnClick()
	{
		MessageBox.Create("Disabled!", "This feature is currently disabled.", MessageBox.MessageBoxStyle.Ok, null);
	}
}
