/*
 * Drives the on-screen button for one powerup. Update reads powerup.status each frame and only
 * acts when it differs from lastStatus. It enables and tints the icon, animates the button out to
 * a position supplied by the manager when the powerup becomes Available, and animates it back when
 * it leaves Available. While the powerup is Available, the timer fills through the _Clip shader
 * value as the available time runs out. Returning to the main menu hides the widgets and restores
 * the position and scale captured in Start.
 */
using UnityEngine;
using System.Collections;

public class PowerupButton : MonoBehaviour {
  public UITextureInstanced mainSprite;
  public UITexture timerSprite;
  public int availablePositionRequest = 0;
  public float availableScale = 2.0f;
  public bool player1 = true;
  public AudioClip clickSound;
  
  private bool widgetsEnabled;
  private Powerup powerup;
  private Powerup.Status lastStatus;
  private bool hasStarted;
  private Vector3 initLocalPos;
  private Vector3 initScale;
  
  private static Color COLOR_AVAILABLE = Color.white;
  private static Color COLOR_UNAVAILABLE = Color.gray;
  
  public Powerup Powerup {
    get { return powerup; }
    set { 
      powerup = value;
      mainSprite.SetTexture(powerup.Icon);
    }
  }
	private void Awake() {
    // The force flag is needed here because widgetsEnabled starts false, which would otherwise
    // make the call return early.
    DisableAllWidgets(true);
    NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
    // Copies the material so that setting _Clip changes only this button's timer, not other
    // widgets that use the original material.
    timerSprite.material = new Material(timerSprite.material);
	}
  
  private void OnDestroy() {
    NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
  }

	private void Start () {
		initLocalPos = transform.localPosition;
    initScale = transform.localScale;
    hasStarted = true;
	}
  
  public void Reset() {
    // Before Start runs, initLocalPos and initScale still hold zero vectors, so resetting then
    // would collapse the button.
    if (!hasStarted) {
      return;
    }
    powerup = null;
    // Setting lastStatus to Disabled makes the next powerup's first non-Disabled status run the
    // widget setup in Update.
    lastStatus = Powerup.Status.Disabled;
    transform.localPosition = initLocalPos;
    transform.localScale = initScale;
  }
  
  private void OnReturnMainMenu(Notification note) {
    DisableAllWidgets();
    Reset();
  }
  
  private void OnClick() {
    if (powerup != null) {
      Utility.PlaySound(clickSound);
      powerup.Activate(false);
    }
  }
	
	private void Update() {
	  if (powerup == null) {
      return;
    }
    
    Powerup.Status newState = powerup.status;
    if (newState != lastStatus) {
      if (newState == Powerup.Status.Disabled) {
        DisableAllWidgets();
      }
      else {
        widgetsEnabled = true;
        mainSprite.enabled = true;
        timerSprite.enabled = false;
        Color c = COLOR_UNAVAILABLE;
        if (newState == Powerup.Status.Available) {
          PopOut();
          c = COLOR_AVAILABLE;
          collider.enabled = true;
          timerSprite.enabled = true;
          SetTimerPercent(0);
        }
        else {
          // PopIn only runs when leaving Available, because only Available pops the button out.
          if (lastStatus == Powerup.Status.Available) {
            PopIn();
          }
          if (powerup.WasActivated) {
            // A powerup that was already activated shows grey at 35% alpha instead of plain grey.
            c.a = 0.35f;
          }
        }
        
        mainSprite.color = c;
      }
      
      lastStatus = newState;
    }
    else if (newState == Powerup.Status.Available) {
      // Example: with NormalizedAvailableTimeLeft at 0.25, _Clip is set to 0.75.
      SetTimerPercent(1.0f - powerup.NormalizedAvailableTimeLeft);
    }
	}
  
  private void PopOut() {
    var availTransform = powerup.PowerupManager.GetAvailablePosition(availablePositionRequest);
    // If the manager returns no transform, the button only scales up in place.
    Vector3 endPos = availTransform ? availTransform.position : transform.position;
    Vector3 endScale = initScale * availableScale;
    StartCoroutine(InterpPosScale(endPos, endScale));
  }
  
  private void PopIn() {
    // initLocalPos is local, so it is converted to world space through the parent to match the
    // world position that InterpPosScale lerps.
    Vector3 endPos = transform.parent.TransformPoint(initLocalPos);
    Vector3 endScale = initScale;
    StartCoroutine(InterpPosScale(endPos, endScale));
  }

  private IEnumerator InterpPosScale(Vector3 endPos, Vector3 endScale) {
    Vector3 startPos = transform.position;
    Vector3 startScale = transform.localScale;
    float alpha = 0;
    while (alpha < 1.0f) {
      float normAlpha = Utility.easeOutQuad(0, 1, alpha);
      transform.position = Vector3.Lerp(startPos, endPos, normAlpha);
      transform.localScale = Vector3.Lerp(startScale, endScale, normAlpha);
      yield return null;
      // alpha grows by 5 per second, so the move takes about 0.2 seconds. The loop exits before
      // reaching alpha 1 exactly, so the final two assignments snap to the end values.
      alpha += Time.deltaTime * 5.0f;
    }
    transform.localScale = endScale;
    transform.position = endPos;
  }
  
  private void SetTimerPercent(float percent) {
    timerSprite.material.SetFloat("_Clip", percent);
  }
  
  private void DisableAllWidgets(bool force = false) {
    // Without force, a repeated call returns early, so the NGUI widgets are switched off once per
    // change to Disabled.
    if (!widgetsEnabled && !force) return;
    widgetsEnabled = false;
    
    Utility.EnableWidgetsNGUI(gameObject, false);
  }
}
