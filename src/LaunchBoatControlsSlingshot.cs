/*
 * Routes one tracked finger to either the fire or the place mode. A touch that starts on the
 * boat's collider picks fire mode, and anywhere else picks place mode. Later frames of that finger
 * become updates, and its disappearance becomes a release. A toggle notification switches modes
 * and sets waitingForRelease, which ignores input until no finger is tracked. During the move
 * tutorial, touches on the boat are skipped.
 */
using System.Collections;
using UnityEngine;

public class LaunchBoatControlsSlingshot : LaunchControlsComponent
{
	public ControlModeFire fireMode;
	public ControlModePlace placeMode;

	private ControlMode currentMode;

	public Collider touchCollider;

	private bool waitingForRelease;
	private bool moveTutorialActive;
	/// <summary>
	/// -1 means no finger is tracked.
	/// </summary>
	private int trackingTouchID = -1;

	void OnEnable () {
		NotificationCenter.AddListener(OnToggleControlMode, NotificationType.OnToggleControlMode);

		NotificationCenter.AddListener(OnTutorialMoveStart, NotificationType.OnTutorialMoveStart);
		NotificationCenter.AddListener(OnTutorialMoveComplete, NotificationType.OnTutorialMoveComplete);
	}

	void OnDisable () {
		NotificationCenter.RemoveListener(OnToggleControlMode, NotificationType.OnToggleControlMode);

		NotificationCenter.RemoveListener(OnTutorialMoveStart, NotificationType.OnTutorialMoveStart);
		NotificationCenter.RemoveListener(OnTutorialMoveComplete, NotificationType.OnTutorialMoveComplete);

		fireMode.enabled = false;
		placeMode.enabled = false;
	}
	
	void OnTutorialMoveStart (Notification note) {
		moveTutorialActive = true;
	}
	
	void OnTutorialMoveComplete (Notification note) {
		StartCoroutine(FinishMoveTutorial());
	}
	
	IEnumerator FinishMoveTutorial () {
		// Keeps touches on the boat blocked for 2.5 s after the tutorial move completes.
		yield return new WaitForSeconds(2.5f);
		moveTutorialActive = false;
	}
	
	// ================================================================================================

	protected override void Start () {
		base.Start();

		var notify = new Notification(NotificationType.OnBoatSpawnPlayerControlled, transform.parent.gameObject);
		NotificationCenter.PostNotification(notify);

		if (fireMode == null) {
			// Falls back to adding the modes to this object when none were assigned.
			fireMode = gameObject.AddComponent<ControlModeFire>();
		}
		if (placeMode == null) {
			placeMode = gameObject.AddComponent<ControlModePlace>();
		}

		SetCurrentMode(placeMode);
	}

	void OnApplicationPause (bool paused) {
		if (paused) {
			fireMode.EnableTrajectory(false);
			// Returning to place mode deactivates fire mode, which restores the boat's start pose
			// if it was mid-pull.
			SetCurrentMode(placeMode);
		}
	}

	// ================================================================================================

	void Update () {
		bool tracking = false;

		// Returns before the tracking reset below, so the tracked finger survives a pause.
		if (Game.Paused || !Game.GameVisible || touchCollider == null)
		{
			return;
		}

		var numTouches = Input.touchCount;
		for (int i = 0 ; i < numTouches ; i++) {
			var touch = Input.GetTouch(i);
			var ray = Camera.main.ScreenPointToRay(touch.position);
			RaycastHit hit = new RaycastHit();
			var hitBoat = touchCollider.Raycast(ray, out hit, 100f);

			if (hitBoat && moveTutorialActive) {
				// The touch is ignored outright, so it can neither start tracking nor continue it.
				continue;
			}

			// When nothing is tracked, the first touch reached becomes the tracked finger; touches
			// with other IDs are ignored while it lasts.
			if (trackingTouchID < 0) {
				trackingTouchID = touch.fingerId;
				tracking = true;

				StartTouch(touch.position, hitBoat);
			}
			else if (touch.fingerId == trackingTouchID) {
				// Ended or canceled leaves tracking false, so the release below runs in this same
				// frame.
				if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
					continue;
				}
				else {
					tracking = true;
					UpdateTouch(touch.position);
				}
			}
		}
		
		if (!tracking) {
			// Sends one release per tracked finger, but none after a toggle, then clears both
			// flags so the next touch starts fresh.
			if (trackingTouchID >= 0 && !waitingForRelease) {
				ReleaseTouch();
			}

			waitingForRelease = false;
			trackingTouchID = -1;
		}

		// Arrows update
		if (currentMode == fireMode) {
			// While firing, the place mode's arrows follow ShouldShowMoveArrows.
			placeMode.SetArrowsActive(fireMode.ShouldShowMoveArrows);
		}

	}

	// ================================================================================================

	void OnToggleControlMode (Notification note) {
		waitingForRelease = true;
		if (currentMode == fireMode) {
			SetCurrentMode(placeMode);
		}
		else {
			SetCurrentMode(fireMode);
		}
	}

	// ================================================================================================

	public void SetCurrentMode (ControlMode newMode) {
		if (newMode == currentMode) {
			// Reselecting the current mode does nothing, so activation side effects such as fire
			// mode's start-pose capture do not repeat.
			return;
		}

		// Uses Unity's object truthiness; on the first call there is no current mode to
		// deactivate.
		if (currentMode) {
			currentMode.ControlModeDeactivated();
		}

		currentMode = newMode;

		currentMode.ControlModeActivated();
	}

	// ================================================================================================

	void StartTouch (Vector3 screenPos, bool hitBoat) {
		if (waitingForRelease) {
			return;
		}

		ControlMode newMode;
		if (hitBoat) {
			newMode = fireMode;
		}
		else {
			newMode = placeMode;
		}
		SetCurrentMode(newMode);

		if (currentMode) {
			currentMode.StartTouch(screenPos, this);
		}
	}

	void UpdateTouch (Vector3 screenPos) {
		if (waitingForRelease) {
			return;
		}

		if (currentMode) {
			currentMode.UpdateTouch(screenPos, this);
		}
	}

	void ReleaseTouch () {
		if (waitingForRelease) {
			return;
		}

		if (currentMode) {
			currentMode.EndTouch (this);
		}
	}

	public override void PopulateTurnLaunchData (TurnData turn) {
		base.PopulateTurnLaunchData(turn);
		// Adds fire mode's timing results to the base launch data.
		turn.SetPerfectLaunch(fireMode.WasPerfectLaunch);
		turn.SetForceRight(fireMode.AbsTimingAlpha, fireMode.ForceRight);
	}
}
