/*
 * Shows or hides a loading overlay through a static entry point bound to the last-woken instance.
 * Each call cancels any fade in progress. Showing enables the camera, panel and collider before
 * fading; hiding disables them only after the fade time passes.
 */
using UnityEngine;
using System.Collections;

// Controls fading out the loading screen and deactivating it.
public class LoadingScreen : MonoBehaviour 
{
    public TweenStarter tweenStarter;
    public UIPanel panel;
    public Collider collider;
    public Camera loadingCamera;

    private static LoadingScreen instance = null;

    private void Awake()
    {
        instance = this;
    }

    public static void Show( bool show, float fadeTime = 0.5f )
    {
        // Calls made before any instance has woken do nothing.
        if( instance == null )
        {
            return;
        }

        instance.StopAllCoroutines();
        instance.StartCoroutine( instance.InternalShow( show, fadeTime ) );
    }

    private IEnumerator InternalShow( bool show, float fadeTime )
    {      
        if( show )
        {
            SetEnabled( true );
        }

        tweenStarter.Play( show, fadeTime );
        yield return new WaitForSeconds( fadeTime );

        if( !show )
        {
            SetEnabled( false );
        }
    }

    private void SetEnabled( bool enable )
    {
        loadingCamera.enabled = enable;
        panel.enabled = enable;
        collider.enabled = enable;
    }
}
