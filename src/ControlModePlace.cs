/*
 * Place mode slides the parent boat sideways along the right axis captured at Start, staying
 * within MaxPlacementDistance of its starting centre. It follows horizontal finger movement in the
 * lower part of the screen. LateUpdate keeps the arrow indicator under the boat while the mode is
 * active, or where the boat was when it was deactivated, and always unrotated. In tutorial games
 * it posts a one-time move-complete notification after enough total sideways movement.
 */
using UnityEngine;

public class ControlModePlace : ControlMode {
	public float touchMoveSensitivity = 2.5f;
	public float minDistTriggerTutorial = 10.0f;

	public Transform arrowsParent;
	public Renderer arrowsRenderer;

	private Vector3 centerPos;
	private Vector3 right;
	private Vector3 pullOffset;

	private Vector3 lastTouchPos;

	private Vector3 lastActivePos;
	private bool modeActive;

	private bool hasTriggeredTutorialMoveComplete;
	private float totalDelta;

	void Start () {
		// The centre and axis are fixed here, and every move is measured against them.
		centerPos = transform.parent.position;
		right = transform.parent.right;

		SetArrowsActive(true);
	}

	// ================================================================================================

	public override void ControlModeActivated () {
		SendNotify();
		SetArrowsActive(true);
		modeActive = true;
	}

	public override void ControlModeDeactivated () {
		lastActivePos = transform.parent.position;
		modeActive = false;
	}

	// ================================================================================================

	public void SetArrowsActive (bool active) {
		// Writes only when the state actually changes.
		if (arrowsRenderer != null && arrowsRenderer.enabled != active) {
			arrowsRenderer.enabled = active;
		}
	}

	void LateUpdate () {
		var p = modeActive ? transform.parent.position : lastActivePos;
		p.y = centerPos.y;
		arrowsParent.position = p;
		// The identity rotation keeps the arrows world-aligned whatever way the boat faces.
		arrowsParent.rotation = Quaternion.identity;
	}

	void SendNotify () {
		if (transform == null || transform.parent == null) {
			return;
		}

		var notify = new Notification(NotificationType.OnStartControlModePlace, transform.parent.gameObject);
		NotificationCenter.PostNotification(notify);
	}

	public override void StartTouch (Vector3 screenPos, LaunchControlsComponent launchControls) {
		lastTouchPos = screenPos;
	}

	public override void UpdateTouch (Vector3 screenPos, LaunchControlsComponent launchControls) {
		// Only touches below 60% of the screen height (measured from the bottom) move the boat.
		// lastTouchPos still updates, so a finger coming back down does not jump.
		if (screenPos.y < Screen.height*0.6f) {
			var delta = screenPos-lastTouchPos;
			// A drag across the full screen width moves 2.5 × 20 = 50 units; e.g. 108 px on a
			// 1080-wide screen gives 5 units.
			var moveX = touchMoveSensitivity*LaunchControlsComponent.MaxPlacementDistance*delta.x/Screen.width;
			var rightDist = Vector3.Dot(right, transform.parent.position-centerPos);
			rightDist += moveX;
			// Recomputing from the current offset and then clamping keeps the boat within ±20 of
			// the centre along the axis.
			rightDist = Mathf.Clamp(rightDist, -LaunchControlsComponent.MaxPlacementDistance, LaunchControlsComponent.MaxPlacementDistance);
			transform.parent.position = centerPos+right*rightDist;

			if (Game.IsTutorial) {
				// Sums absolute movement, so back-and-forth dragging counts too; this total is
				// never reset here.
				totalDelta += Mathf.Abs(moveX);
				if (totalDelta > minDistTriggerTutorial && !hasTriggeredTutorialMoveComplete) {
					var notify = new Notification(NotificationType.OnTutorialMoveComplete, transform.parent.gameObject);
					NotificationCenter.PostNotification(notify);
					hasTriggeredTutorialMoveComplete = true;
				}
			}
		}

		lastTouchPos = screenPos;
	}

	public override void EndTouch (LaunchControlsComponent launchControls) {
	}
}
