/*
 * Hold-to-launch controls. Before pullback, an aim angle sweeps between MinRotation and
 * MaxRotation and turns the trajectory. A new touch, or Space or Return, starts a pullback whose
 * strength grows with hold time and is shown on the tagged launch bar. Releasing the tracked
 * finger or key, or reaching full pullback, launches with the current aim and strength.
 */
using System;
using UnityEngine;

public class LaunchBoatControlsTouchHold : LaunchControlsComponent
{
public float FullPullbackTime = 2.0f;

public float LaunchMagMin = 100.0f;
public float LaunchMagMax = 250.0f;

int TrackedTouch = -1;

// Rotation
public float MinRotation = -20.0f;
public float MaxRotation = 20.0f;
public float RotationSpeed = 1.0f;

float RotationAlpha = 0.5f;

bool bPullbackStarted;
float PullbackTime;
float PullbackAlpha;
public float pullbackAlpha { get { return PullbackAlpha; } }

KeyCode TrackedKey;

float RotationAngle;
public float rotationAlpha { get { return RotationAlpha; } }

public GameObject Trajectory;
Transform TrajectoryTrans;

UISlider LaunchBar;

void Update()
{
	// Tap to begin
	for(int touchIdx = 0; touchIdx < Input.touchCount; touchIdx++)
	{
		var touch = Input.GetTouch(touchIdx);
		// Any touch that begins restarts the pullback and becomes the tracked finger, even during
		// a pullback already in progress.
		if(touch.phase.Equals(TouchPhase.Began))
		{
			StartPullback(KeyCode.None);
			TrackedTouch = touch.fingerId;
		}
		else if(TrackedTouch >= 0 && touch.fingerId == TrackedTouch && touch.phase.Equals(TouchPhase.Ended))
		{
			Launch();
		}
	}

	if(bPullbackStarted)
	{
		UpdatePullback();
	}
	else
	{
		// Track back and forth
		RotationAlpha += Time.deltaTime * RotationSpeed;
		// Ping-pong: an overshoot reverses the speed and clamps back into 0..1, so at speed 1 one
		// sweep takes about a second.
		if(RotationAlpha > 1.0f || RotationAlpha < 0.0f)
		{
			RotationSpeed = -RotationSpeed;
			RotationAlpha = Mathf.Clamp01(RotationAlpha);
		}

		RotationAngle = Mathf.Lerp(MinRotation, MaxRotation, RotationAlpha);

		if(Trajectory != null)
		{
			Vector3 angles = TrajectoryTrans.rotation.eulerAngles;
			// The trajectory's yaw is 90 degrees plus the aim angle; its other axes are kept.
			angles.y = 90.0f + RotationAngle;
			TrajectoryTrans.rotation = Quaternion.Euler(angles);
		}

		// Begin pulling back on space or enter
		if(Input.GetKeyDown(KeyCode.Space))
		{
			StartPullback(KeyCode.Space);
		}
		else if(Input.GetKeyDown(KeyCode.Return))
		{
			StartPullback(KeyCode.Return);
		}
	}
}

protected override void Start()
{
	RotationAlpha = 0.5f;

	if(Trajectory != null)
	{
		TrajectoryTrans = Trajectory.transform;
	}

	// Finds the bar by tag once; UpdatePullback writes progress into it each frame.
	LaunchBar = GameObject.FindGameObjectWithTag("LaunchBar").GetComponent<UISlider>();
	LaunchBar.sliderValue = 0.0f;
}

public void StartPullback( KeyCode key )
{
	bPullbackStarted = true;
	PullbackTime = 0.0f;
	TrackedKey = key;

	// Notify audio
	Notification startPullbackNotification = new Notification(NotificationType.OnStartPullback, gameObject);
	NotificationCenter.PostNotification(startPullbackNotification);
}

void UpdatePullback()
{
	PullbackTime += Time.deltaTime;
	// e.g. 1 s into a 2 s full pullback gives 0.5.
	PullbackAlpha = Mathf.Clamp01( PullbackTime/FullPullbackTime );

	LaunchBar.sliderValue = PullbackAlpha;

	// Touch-started pullbacks pass KeyCode.None, so only the touch-end path or a full pullback
	// launches them.
	bool keyReleased = TrackedKey != KeyCode.None && !Input.GetKey( TrackedKey );

	if(keyReleased || PullbackAlpha >= 1.0f)
	{
		Launch();
	}
}

// Launches boat, then wipes itself
public void Launch()
{
	// e.g. PullbackAlpha 0.5 gives 175 with the defaults.
	var mag = Mathf.Lerp(LaunchMagMin, LaunchMagMax, PullbackAlpha);

	// Apply rotation
	Vector3 angles = transform.parent.rotation.eulerAngles;
	// The aim angle stops changing while the pullback runs, so the angle from the moment the
	// pullback started is added to the boat's yaw. The boat's new forward is then the launch
	// direction.
	angles.y += RotationAngle;
	transform.parent.rotation = Quaternion.Euler( angles );

	// Fire boat
	var launchDir = transform.parent.forward;
	DoLaunch(transform.parent.position, launchDir, mag);

	// Disable trajectory
	if(Trajectory != null)
	{
		Trajectory.SetActive(false);
	}
}
}
