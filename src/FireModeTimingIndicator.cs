/*
 * Drives the launch-timing markers shown while a boat is in fire mode, reacting to game
 * notifications rather than direct calls. Entering fire mode takes the ControlModeFire from the
 * notification's GameObject and enables the markers. Each LateUpdate then slides two movers apart
 * by the current timing and tints the color sprites to match. On launch, a perfect timing snaps
 * the movers together, plays the perfect label and coin feedback, and briefly slows time; any
 * other launch fades the markers out. Place mode, a new boat and the main menu reset the shared
 * fireMode and hasLaunched state.
 */
using UnityEngine;
using System.Collections;

public class FireModeTimingIndicator : MonoBehaviour
{
    public GameObject mover1;
    public GameObject mover2;
    public System.Collections.Generic.List<UISprite> colorSprites;
    public System.Collections.Generic.List<UISprite> indicatorSprites;
    public UISprite perfectSprite;
    public float maxDistance = 500.0f;

    public UILabel perfectCoinLabel;
    public UISprite perfectCoinSprite;
    public GameObject perfectParticles;
    public AudioClip coinGetSound;

    /// <summary>
    /// Set on fire-mode start and cleared on boat spawn; while null, LateUpdate and the launch
    /// handler do nothing.
    /// </summary>
    private ControlModeFire fireMode;
    /// <summary>
    /// True once the boat has launched, which freezes the markers where they were so the launch
    /// feedback can play.
    /// </summary>
    private bool hasLaunched;

    // Unity code

    void Awake()
    {
        NotificationCenter.AddListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
        NotificationCenter.AddListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
        NotificationCenter.AddListener(OnStartControlModePlace, NotificationType.OnStartControlModePlace);
        NotificationCenter.AddListener(OnStartControlModeFire, NotificationType.OnStartControlModeFire);
        NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
        SetEnabled(false);
    }

    void OnDestroy()
    {
        NotificationCenter.RemoveListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
        NotificationCenter.RemoveListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
        NotificationCenter.RemoveListener(OnStartControlModePlace, NotificationType.OnStartControlModePlace);
        NotificationCenter.RemoveListener(OnStartControlModeFire, NotificationType.OnStartControlModeFire);
        NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
    }

    // Notifications

    void OnBoatLaunch(Notification note)
    {
        // Notifications reach this handler even when the component is disabled, so the enabled
        // check is what ignores launches outside fire mode.
        if (fireMode == null || enabled == false)
            return;

        hasLaunched = true;
        if (fireMode.WasPerfectLaunch)
        {
            mover1.transform.localPosition = Vector3.zero;
            mover2.transform.localPosition = Vector3.zero;
            StartCoroutine(ShowPerfectLabel());
            StartCoroutine(TimeScaleHack());
        }
        else
        {
            StartCoroutine(FadeOut());
        }
    }

    void OnBoatSpawn(Notification note)
    {
        hasLaunched = false;
        fireMode = null;
    }

    void OnStartControlModePlace(Notification note)
    {
        hasLaunched = false;
        SetEnabled(false);
    }

    void OnStartControlModeFire(Notification note)
    {
        hasLaunched = false;
        SetEnabled(true);

        GameObject go = note.userInfo as GameObject;
        // Expects userInfo to be a GameObject holding a ControlModeFire somewhere in its
        // hierarchy.
        fireMode = go.GetComponentInChildren<ControlModeFire>();
    }

    void OnReturnMainMenu(Notification note)
    {
        SetEnabled(false);
        // Stops the slow-motion coroutine, which disabling does not, and puts time back to normal.
        StopAllCoroutines();
        Time.timeScale = 1.0f;
    }

    // Methods

    void SetEnabled(bool enable)
    {
        foreach (UISprite sprite in indicatorSprites)
        {
            sprite.enabled = enable;
            if (enable)
            {
                Color newColor = sprite.color;
                // Enabling forces alpha back to 1 because FadeOut leaves the sprites at zero or
                // below.
                newColor.a = 1.0f;
                sprite.color = newColor;
            }
        }

        if (!enable)
        {
            perfectSprite.enabled = false;
            perfectCoinLabel.enabled = false;
            perfectCoinSprite.enabled = false;
            perfectParticles.SetActiveRecursively(false);
        }

        // Toggling enabled also starts or stops LateUpdate, so disabled markers are neither moved
        // nor recolored.
        enabled = enable;
    }

    void LateUpdate()
    {
        if (fireMode == null || hasLaunched)
            return;

        bool showMarkers = !fireMode.ShouldShowMoveArrows;
        // The first color sprite stands in for the current visibility, so the indicator sprites
        // are rewritten only when it disagrees with showMarkers; colorSprites must not be empty.
        if (colorSprites[0].enabled != showMarkers)
        {
            foreach (UISprite sprite in indicatorSprites)
            {
                sprite.enabled = showMarkers;
            }
        }

        float timingAlpha = fireMode.TimingAlpha;
        // The movers mirror each other: with TimingAlpha 0.4 and maxDistance 500, mover1 sits at x
        // 200 and mover2 at x -200.
        SetHorizontalPosition(mover1.transform, timingAlpha * maxDistance);
        SetHorizontalPosition(mover2.transform, timingAlpha * -maxDistance);

        Color timingColor = fireMode.GetColorForTiming();
        timingColor.a = 1.0f;
        ColorSprites(timingColor);
    }

    void ColorSprites(Color color)
    {
        foreach (UISprite sprite in colorSprites)
        {
            sprite.color = color;
        }
    }

    void SetHorizontalPosition(Transform trans, float x)
    {
        Vector3 newPosition = trans.localPosition;
        newPosition.x = x;
        trans.localPosition = newPosition;
    }

    IEnumerator FadeOut()
    {
        float alpha = 1.0f;
        while (alpha > 0.0f)
        {
            // Alpha drops by one per second of scaled time, so the fade lasts about a second
            // before the markers are disabled.
            alpha -= Time.deltaTime;

            for (int i = 0; i < indicatorSprites.Count; ++i)
            {
                UISprite sprite = indicatorSprites[i];

                Color newColor = sprite.color;
                newColor.a = alpha;
                sprite.color = newColor;
            }

            yield return null;
        }

        SetEnabled(false);
    }

    IEnumerator ShowPerfectLabel()
    {
        bool showCoinLabel = Game.IsOnlineGame;

        Announcer.PlayPerfectLaunch();

        perfectParticles.SetActiveRecursively(true);

        perfectSprite.enabled = true;
        perfectSprite.color = Color.white;

        Color coinLabelColor = perfectCoinLabel.color;

        if (showCoinLabel)
        {
            perfectCoinSprite.color = Color.white;
            perfectCoinSprite.enabled = true;

            perfectCoinLabel.enabled = true;
            coinLabelColor.a = 1.0f;
            perfectCoinLabel.color = coinLabelColor;
        }

        UITweener tween = perfectSprite.GetComponent<UITweener>();
        tween.Play(true);
        tween.Reset();
        // Waits for as long as the tweener component stays enabled after being played from its
        // beginning.
        while (tween.enabled)
        {
            yield return null;
        }

        foreach (UISprite sprite in indicatorSprites)
        {
            sprite.enabled = false;
        }

        yield return new WaitForSeconds(.5f);

        if (showCoinLabel)
        {
            Utility.PlaySound(coinGetSound);
        }

        Color color = perfectSprite.color;
        float alpha = 1.0f;
        while (alpha > 0.0f)
        {
            // Fades at twice the speed of FadeOut, about half a second; the coin sprite takes the
            // perfect sprite's color, alpha included.
            alpha -= Time.deltaTime * 2.0f;

            color.a = alpha;
            perfectSprite.color = color;

            if (showCoinLabel)
            {
                coinLabelColor.a = alpha;
                perfectCoinSprite.color = color;
                perfectCoinLabel.color = coinLabelColor;
            }

            yield return null;
        }

        perfectSprite.enabled = false;
        perfectCoinSprite.enabled = false;
        perfectCoinLabel.enabled = false;
    }

    IEnumerator TimeScaleHack()
    {
        yield return new WaitForSeconds(.2f);

        // After a 0.2 second pause, time drops to a tenth of normal speed; the following 0.05
        // second wait is measured in scaled time, so it lasts about half a real second.
        float timeScale = .1f;
        Time.timeScale = timeScale;
        yield return new WaitForSeconds(.05f);

        float alpha = 0.0f;
        while (alpha < 1.0f)
        {
            Time.timeScale = Mathf.Lerp(timeScale, 1.0f, alpha);
            yield return null;
            // Dividing the scaled frame time by the scale gives roughly real elapsed time, so the
            // ramp from 0.1 back to 1 takes about one real second however slow the game is
            // running.
            alpha += Time.deltaTime / Time.timeScale;
        }

        Time.timeScale = 1.0f;
    }
}
