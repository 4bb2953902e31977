/*
 * Fills labels and an icon from the assigned treasure once at Start. The buy click starts that
 * treasure's purchase without a completion callback, so the cost label is not redrawn afterwards.
 */
using UnityEngine;

public class CoinPurchaseItem : MonoBehaviour
{
	public TreasureDefinition treasure;
	public UILabel labelName;
	public UILabel labelDesc;
	public UILabel labelCost;
	public UILabel labelHighlight;
	public UITextureInstanced icon;
	
	void Start()
	{
		labelName.text = treasure.displayName;
		labelDesc.text = treasure.descriptionShort;
		labelHighlight.text = treasure.highlightText;
		icon.SetTexture(treasure.icon);
		
		UpdateButton();
	}

	void UpdateButton()
	{
		labelCost.text = treasure.PurchaseLabel;
	}
	
	public void OnClickBuy()
	{
		treasure.TryPurchase("coins", null);
	}
}
