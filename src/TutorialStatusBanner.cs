/*
 * Drives one tutorial message banner through static calls on the last-woken instance. Show sizes
 * the background to the text and moves the banner and next button to match. It then starts a
 * coroutine that tweens in, holds for the given time, then tweens out; a negative time holds until
 * FadeOut. WaitForNextButton returns a coroutine that callers can yield on. It reveals the next
 * button and, once clicked, triggers the same fade-out. Hide and a return to the main menu stop
 * everything at once.
 */
using System.Collections;
using UnityEngine;

public class TutorialStatusBanner : MonoBehaviour
{
	public UILabel 		label;
	public UISprite 	background;
	public UITweener 	tween;
	public UITweener	tweenBackground;
	public GameObject	nextButton;

	public float	minBackgroundSize = 158f;
	public float	maxBackgroundSize = 650f;
	
	static TutorialStatusBanner	instance;
	Vector3						defaultPosition;
	
	bool fadeOut;
	bool clickedNext;
	
	void Awake()
	{
		instance = this;
		defaultPosition = transform.localPosition;
		InternalHide();
		
		NotificationCenter.AddListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
	}

	void OnDestroy()
	{
		NotificationCenter.RemoveListener( new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
	}

	void OnReturnMainMenu( Notification note )
	{
		InternalHide();
	}
	
	public static void Show( string text, float time, float yOffset = 0 )
	{
		instance.InternalShow( text, time, yOffset );
	}
	
	public static void FadeOut()
	{
		instance.fadeOut = true;
	}
	
	public static void Hide()
	{
		instance.InternalHide();
	}

	public static Coroutine WaitForNextButton()
	{
		// Runs on the banner, so a later Show or Hide, which both stop all its coroutines, also
		// ends this wait.
		return instance.StartCoroutine( instance.InternalWaitForNextButton() );
	}
	
	void InternalShow( string text, float time, float yOffset )
	{
		label.text = text;
		float height = label.relativeSize.y * label.transform.localScale.y;
		
		// Set the banner size to the height.
		Vector3 localScale = background.transform.localScale;
		// Adds 100 of padding and clamps: text 300 high gives 400, text 20 high gives the minimum
		// 158.
		localScale.y = Mathf.Clamp( height + 100f, minBackgroundSize, maxBackgroundSize );
		background.transform.localScale = localScale;
		
		// Adjust the next button's position to always be below the banner.
		float offset = (localScale.y - minBackgroundSize) * 0.5f;
		Vector3 buttonPos = nextButton.transform.localPosition;
		buttonPos.y = -200f - offset;
		nextButton.transform.localPosition = buttonPos;
		
		// Position the banner appropriately.
		Vector3 pos = transform.localPosition;
		pos.y = defaultPosition.y - offset + yOffset;
		transform.localPosition = pos;
		
		StopAllCoroutines();
		StartCoroutine( ShowBanner( time ) );
	}
	
	void InternalHide()
	{
		StopAllCoroutines();
		label.enabled = false;
		tween.enabled = false;
		background.enabled = false;
		tweenBackground.enabled = false;
		nextButton.SetActiveRecursively( false );
	}
	
	IEnumerator ShowBanner( float time )
	{
		// Cleared here so a fade-out left over from an earlier banner does not end this one early.
		fadeOut = false;
		label.enabled = true;
		background.enabled = true;
		tween.Play( true );
		tweenBackground.Play( true );
			
		while( tween.enabled )
		{
			yield return null;
		}

		float elapsed = 0f;
		// A negative time holds until FadeOut or the next button sets fadeOut.
		while( ( time < 0f || elapsed < time ) && !fadeOut )
		{
			elapsed += Time.deltaTime;
			yield return null;
		}
	
		tween.Play( false );
		tweenBackground.Play( false );
		while( tween.enabled )
		{
			yield return null;
		}

		label.enabled = false;
		background.enabled = false;
	}
	
	IEnumerator InternalWaitForNextButton()
	{
		yield return new WaitForSeconds( 0.3f );
		
		clickedNext = false;
		nextButton.SetActiveRecursively( true );
		
		while( !clickedNext )
		{
			yield return null;	
		}
		
		fadeOut = true;
		nextButton.SetActiveRecursively( false );
	}
	
	void OnClickNext()
	{
		// Sets the flag that the wait loop in InternalWaitForNextButton polls each frame.
		clickedNext = true;
	}
}
