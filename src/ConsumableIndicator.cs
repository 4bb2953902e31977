/*
 * Shows a textured indicator parented to a boat, playing a spawn animation then idle and staying
 * upright each frame. It plays an exit animation and returns to the object pool when its parent
 * boat launches, when a timed auto-destroy elapses, or when FadeOutAndDestroy is called.
 * SetupForBoat registers the launch listener that ReturnToObjectPool removes.
 */
using UnityEngine;
using System.Collections;

public class ConsumableIndicator : MonoBehaviour 
{
	public Renderer meshRenderer;
	public AnimationClip animSpawn;
	public AnimationClip animIdle;
	public AnimationClip animExit;
	
	private Transform cachedTransform = null;
	/// <summary>
	/// Set when fading starts, so a launch and a timer both firing start only one exit coroutine.
	/// </summary>
	private bool isFadingOut = false;

	#region MonoBehaviour.

	private void Awake() 
	{
		this.cachedTransform = this.transform;
	}

	public void SetupForBoat(GameObject boat, Texture2D tex) 
	{
		// Cleared here because pooled instances are reused after a previous fade.
		this.isFadingOut = false;
		
		this.cachedTransform.position = boat.transform.position;
		this.cachedTransform.parent = boat.transform;
		this.meshRenderer.material.mainTexture = tex;
		NotificationCenter.AddListener(this.OnBoatLaunch, NotificationType.OnBoatLaunch);

		StartCoroutine(this.PlayAnim());
	}

	IEnumerator PlayAnim() 
	{
		animation.Rewind();
		animation.Play(this.animSpawn.name);
		while (this.animation.isPlaying) 
	    {
			yield return null;
		}
		this.animation.Play(this.animIdle.name);
	}

	void OnBoatLaunch(Notification notify) 
	{
        GameObject boat = notify.userInfo as GameObject;
		// Launches of other boats are ignored; only this indicator's parent triggers the fade.
		if (this.cachedTransform.parent.gameObject == boat)
		{
			this.FadeOutAndDestroy();
		}
	}

	public void FadeOutAndDestroy()
    {
		if (this.isFadingOut)
		{
			return;
		}

        this.StartCoroutine(this.InternalFadeOutAndDestroy());
    }

	public void SetupForAutoDestroy(float time) 
	{
		this.StartCoroutine(this.InternalAutoDestroy(time));
	}

    public void LateUpdate() 
	{
        // Runs after the frame's Update calls, undoing the boat's tilt so the indicator stays
        // world-up.
        this.cachedTransform.up = Vector3.up;
    }

	#endregion

	#region Internal.
	
	IEnumerator InternalFadeOutAndDestroy() 
	{
		this.isFadingOut = true;
		animation.Play(this.animExit.name);
		while (this.animation.isPlaying)
		{
			yield return null;
		}
		this.ReturnToObjectPool();
	}

	public void ReturnToObjectPool()
    {
        NotificationCenter.RemoveListener(this.OnBoatLaunch, NotificationType.OnBoatLaunch);
        ObjectPool.Release(this.gameObject);
    }

	IEnumerator InternalAutoDestroy(float time) 
	{
		yield return new WaitForSeconds(time);
		// Goes through the guard, so a fade already under way is not restarted.
		this.FadeOutAndDestroy();
	}

	#endregion
}
