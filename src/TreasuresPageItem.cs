/*
 * Lays out one treasure row with its name, description, icon and optional highlight text, and
 * places a coin sprite beside that text. The purchase label is redrawn on enable and after a
 * purchase finishes.
 */
using UnityEngine;

public class TreasuresPageItem : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelDesc;
	public UILabel labelCost;
	public UILabel labelHighlight;
	public UISprite coinSprite;
	public UITextureInstanced icon;
	private TreasureDefinition treasure;
	
	void OnEnable()
	{
		UpdateButton();
	}

	public void LayoutForTreasure(TreasureDefinition treasure)
	{
		this.treasure = treasure;

		labelName.text = treasure.displayName;
		// Turns literal backslash-n sequences in the description into real line breaks.
		labelDesc.text = treasure.description.Replace("\\n", "\n");
		icon.SetTexture(treasure.icon);

		labelHighlight.text = treasure.highlightText;
		labelHighlight.enabled = !string.IsNullOrEmpty(treasure.highlightText);
		
		coinSprite.enabled = treasure.showCoin;
		// move coin right before chevrons so equal margins are around it.
		Vector3 coinPos = coinSprite.transform.localPosition;
		float labelWidth = labelHighlight.relativeSize.x;
		// Treats the label as centred and puts the coin 10 units left of its left edge. For
		// example, a label at x 100 with width 40 puts the coin at 100 - 20 - 10 = 70.
		coinPos.x = labelHighlight.transform.localPosition.x - labelWidth * 0.5f - 10;
		coinSprite.transform.localPosition = coinPos;
		UpdateButton();
	}

	public void OnClickBuy()
	{
		treasure.TryPurchase("treasures", () =>
		{
			UpdateButton();
		});
	}
	
	private void UpdateButton()
	{
		if (treasure == null) { return; }
		labelCost.text = treasure.PurchaseLabel;
	}
}
