/*
 * Highlights a main menu tab and registers its panel with the main menu at start. Disabling plays
 * both tweens backwards and hides the highlight only when the highlight tween finishes, through
 * finishTweenDisable named by string.
 */
using UnityEngine;

public class MainMenuTab : MonoBehaviour
{
	public GameObject 	panel;
	public UISprite		highlight;
	public UITweener	highlightTween;
	public UITweener	iconTween;

	void Start()
	{
		DisableTab();
		if( panel )
		{
			MainMenu.RegisterTab( panel, this );
		}
	}

	public void EnableTab()
	{
		highlight.enabled = true;
		iconTween.Play( true );
		highlightTween.Play( true );
        // Clears any pending disable callback, so a reversal cut short here does not hide the
        // highlight.
        highlightTween.callWhenFinished = string.Empty;
	}
	
	public void DisableTab()
	{
		// Skipped when already hidden, so no reverse tween or callback is queued.
		if( highlight.enabled )
		{
            iconTween.Play( false );
   	    	highlightTween.Play( false );
            highlightTween.callWhenFinished = "finishTweenDisable";
            highlightTween.eventReceiver = gameObject;
		}
	}

    public void finishTweenDisable()
    {
        highlightTween.callWhenFinished = string.Empty;
        highlight.enabled = false;
    }
}
