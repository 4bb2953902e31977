using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows a hint sprite over and over once a chosen notification arrives, until a stop notification
/// or a return to the main menu. If a prefs key is set and the count is positive, the start is
/// honoured only numTimesToActivate times, counted in PlayerPrefs. Each cycle plays the tween and
/// waits for it to finish, fades the sprite alpha to zero over fadeOutTime, hides the sprite and
/// pauses before repeating.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public UISprite sprite;
	public UITweener tween;
	public NotificationType notifyStart;
	public List<NotificationType> notificationsStop;
	public int numTimesToActivate = 1;
	public float timeBeforeShowInitial = 5.0f;
	public float timeBeforeShowRecurring = 1.0f;
	public float fadeOutTime = 1.0f;
	public string prefsKey;

	private void Awake()
	{
		// Kept hidden until the start notification arrives.
		tween.enabled = false;
		sprite.enabled = false;
		
		NotificationCenter.AddListener(new OnNotificationDelegate( OnNotifyStart ), notifyStart );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnNotifyStop ),NotificationType.OnReturnMainMenu);
		
		foreach( NotificationType note in notificationsStop )
		{
			NotificationCenter.AddListener(new OnNotificationDelegate( OnNotifyStop ), note );
		}
	}
	
	private void OnDestroy()
	{
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnNotifyStart ), notifyStart );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnNotifyStop ),NotificationType.OnReturnMainMenu);
		
		foreach( NotificationType note in notificationsStop )
		{
			NotificationCenter.RemoveListener(new OnNotificationDelegate( OnNotifyStop ), note );
		}
	}
	
	private void OnNotifyStart( Notification notify )
	{
		// Cleared so that a start after an earlier stop runs again.
		stop = false;

		if( string.IsNullOrEmpty(prefsKey) || numTimesToActivate <= 0 )
		{
			StartCoroutine( ShowTutorial() );
		}
		else
		{
			int timesActivated = PlayerPrefs.GetInt(prefsKey,0);
			if( timesActivated < numTimesToActivate )
			{
				// The count rises before showing; with a limit of 1, the first start stores 1 and
				// shows, and later starts find 1 and skip.
				PlayerPrefs.SetInt(prefsKey,timesActivated+1);
				StartCoroutine( ShowTutorial() );
			}
		}
	}
	
	private bool stop = false;
	
	private void OnNotifyStop( Notification notify )
	{
		stop = true;
		sprite.enabled = false;
	}
	
	private IEnumerator ShowTutorial()
	{
		yield return new WaitForSeconds( timeBeforeShowInitial );
		
		// Stop is read only at the top of each cycle, so a running cycle completes its waits
		// before the coroutine ends.
		while( !stop )
		{
			sprite.alpha = 1.0f;
			sprite.enabled = true;
			
			tween.Play( true );
			tween.Reset();
			
			// Waits until the tween component is disabled before fading.
			while( tween.enabled )
			{
				yield return null;
			}

			float alpha = 1.0f;
			while( alpha > 0.0f )
			{
				sprite.alpha = alpha;
				yield return null;
				
				// Alpha falls by deltaTime over fadeOutTime, so a fadeOutTime of 1 fades in one
				// second.
				alpha -= Time.deltaTime / fadeOutTime;
			}
		
			sprite.enabled = false;
			
			yield return new WaitForSeconds( timeBeforeShowRecurring );
		}
		
		sprite.enabled = false;
	}
}
