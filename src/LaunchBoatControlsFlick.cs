/*
 * Launches the boat from an upward swipe. The first fast enough upward frame starts a short timer,
 * and each qualifying frame until it runs out adds its velocity to a running mean. When the timer
 * expires, that mean sets the launch direction and strength.
 */
using UnityEngine;

public class LaunchBoatControlsFlick : LaunchControlsComponent
{
public float LaunchMagMin = 100.0f;
public float LaunchMagMax = 250.0f;

public float FlickThresholdMin = 200.0f;
public float FlickThresholdMax = 2500.0f;
public float FlickTrackTime = 0.25f;
float Timer;

bool bTracking;

Vector2 AverageInput;
int NumSamples;

void Update()
{
	if(bTracking)
	{
		Timer -= Time.deltaTime;

		if(Timer <= 0.0f)
		{
			Launch();
			return;
		}
	}
	
	// Check for flick input; a frame with zero deltaTime gives no speed to measure.
	if(Input.touchCount > 0 && Time.deltaTime > 0.0f)
	{
		var touch = Input.GetTouch(0);
		// Screen pixels per second.
		var flickVelocity = touch.deltaPosition / Time.deltaTime;
		var flickMag = flickVelocity.magnitude;
		// Needs more than 200 px/s by default and an upward screen component.
		if(flickMag > FlickThresholdMin && flickVelocity.y > 0.0f )
		{
			if( !bTracking )
			{
				Timer = FlickTrackTime;
				bTracking = true;
			}

			AddSample(flickVelocity);
		}
	}
}

void AddSample(Vector2 sample)
{
	// Running mean: (old × n + sample)/(n + 1); e.g. a mean of 300 over 2 samples plus 600 gives
	// 400.
	AverageInput = (AverageInput * (float)NumSamples + sample )/ (float)(NumSamples + 1);
	NumSamples++;
}

void Launch()
{
	var flickDir = AverageInput;
	var flickMagnitude = flickDir.magnitude;
	// Maps screen axes to world axes and flips them, so an upward swipe heads toward world -z and
	// a rightward one toward -x, regardless of the boat's facing.
	Vector3 launchDir = -flickDir;
	launchDir.z = launchDir.y;
	launchDir.y = 0.0f;

	// A mean speed of 200 gives 100, and 2500 or more gives 250; e.g. 1350 gives t 0.5 and 175.
	var t = Mathf.InverseLerp(FlickThresholdMin, FlickThresholdMax, flickMagnitude);
	var mag = Mathf.Lerp( LaunchMagMin, LaunchMagMax, t );
	DoLaunch(transform.parent.position, launchDir.normalized, mag);	
}
}
