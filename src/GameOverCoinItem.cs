/*
 * Fills one row of the game-over coin breakdown: the index picks which part of the coin data the
 * row shows, and row 3 sums the other three parts. Once the labels are set, it calls CacheMaxVal
 * on the coin label's count tween.
 */
using UnityEngine;

public class GameOverCoinItem : MonoBehaviour
{
	public UILabel coinLabel;
	public UILabel descLabel;

	public void LayoutForCoinData( GameOver.CoinsData data, bool isWinner, bool resigned, int index )
	{
		// An index outside 0 to 3 leaves both labels unchanged but still reaches the tween call
		// below.
		switch ( index )
		{
			case 0:
			{
				descLabel.text = "Perfect Launch";
				coinLabel.text = data.earned.ToString();
			}
			break;
			
			
			case 1:
			{
			    if (resigned)
			    {
			        descLabel.text = "Game Resigned";
			    }
			    else
			    {
				    descLabel.text = isWinner ? "Game Win" : "Game Loss";
			    }
				coinLabel.text = data.completion.ToString();
			}
			break;
			
			
			case 2:
			{
				descLabel.text = "Game Bonus";
				coinLabel.text = data.matchBonus.ToString();
			}
			break;
			
			
			case 3:
			{
				// Example: earned 10, completion 20 and bonus 5 give 35, or 70 with the doubler.
				int total = data.matchBonus + data.earned + data.completion;
				if (data.doubleCoins)
				{
					total *= 2;
					descLabel.text = "TOTAL\n(+DOUBLER)";
				}
				else
				{
					descLabel.text = "TOTAL";
				}
				coinLabel.text = total.ToString();
			}
			break;
		}
		
		coinLabel.GetComponent<TweenCount>().CacheMaxVal();
	}
}
