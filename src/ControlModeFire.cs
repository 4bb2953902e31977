/*
 * Slingshot-style fire mode. While a touch is held, the parent boat is dragged back from its
 * recorded start position inside a clamped range, turned to aim at a point ahead of that start,
 * and a trajectory mesh is stretched with the pull. Meanwhile a cosine timer swings timingAlpha,
 * which is looked up in the alpha-sorted timing regions to give a colour and a sideways force. On
 * release, a long enough pull launches through the controller with a strength taken from the pull
 * distance; otherwise the controller is sent back to place mode. ControlModeStarted must run
 * before touches so that the start pose is recorded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ControlModeFire : ControlMode {
	[Serializable]
	public class TimingRegion {
		public float alpha;
		public Color color = Color.white;
		public float magMutliplier = 1.0f;
		public float forceRight;

		public static int SortByAlpha (TimingRegion a, TimingRegion b) {
			// Compares the alphas as whole hundredths, so 0.301 and 0.304 sort as equal; the
			// ascending order gives region 0 the smallest bound.
			return Mathf.RoundToInt(a.alpha*100)-Mathf.RoundToInt(b.alpha*100);
		}
	}

	public float pullDistanceThreshold = 3.0f;

	public Transform trajectory;
	public float trajectoryScaleMin = 25.0f;
	public float trajectoryScaleMax = 50.0f;

	public Vector3 PullbackDir {
		get { return pullDir.normalized; }
	}
	public bool PullDistBelowThreshold {
		// Tests world x and z separately, so a pull of 2.9 on each axis still counts as below the
		// default 3.
		get { return Mathf.Abs(pullDir.x) < pullDistanceThreshold && Mathf.Abs(pullDir.z) < pullDistanceThreshold; }
	}
	public bool ShouldShowMoveArrows {
		get { return hasReachedThreshold && PullDistBelowThreshold; }
	}

	public List<TimingRegion> timingRegions = new List<TimingRegion>();
	public float timingPeriod = 2.0f;
	private float timingAlpha;
	public float TimingAlpha {
		get { return timingAlpha; }
	}
	public float AbsTimingAlpha {
		get { return Mathf.Abs(timingAlpha); }
	}
	public float pullTimeThreshold = 0.25f;

	public bool WasPerfectLaunch {
		// Region 0 is the innermost band, where |timingAlpha| is below the smallest bound.
		get { return GetRegionIndexForTiming() == 0; }
	}
	private float forceRight;

	public float ForceRight {
		get { return forceRight; }
	}

	private Transform cachedTransform;
	private Vector3 startPullPos;
	private Vector3 startPullDir;
	private Vector3 startPullRight;
	private Vector3 pullOffset;
	private Vector3 pullDir;
	/// <summary>
	/// Caps the total pull length and is also the divisor that turns the backward pull into
	/// pullAlpha.
	/// </summary>
	public static float MAX_PULL_DISTANCE = 20.0f;
	public static float LAUNCH_MAG_MIN = 50.0f;
	public static float LAUNCH_MAG_MAX = 300.0f;
	private float pullSpeed;
	private float pullAlpha;
	private float timer;
	private bool hasReachedThreshold;
	private float startPullTime;

	IEnumerator Start () {
		cachedTransform = transform;

		// GetRegionIndexForTiming returns the first region whose bound exceeds the timing value,
		// so the list must be in ascending order.
		timingRegions.Sort(TimingRegion.SortByAlpha);

		var notify = new Notification(NotificationType.OnStopControlModeFire, cachedTransform.parent.gameObject);
		NotificationCenter.PostNotification(notify);

		if (trajectory != null) {
			trajectory.renderer.enabled = false;
		}

		// Waits one frame, then hides the trajectory again and resets its length to the minimum
		// scale.
		yield return null;

		if (trajectory != null) {
			EnableTrajectory(false);

			var scale = trajectory.localScale;
			scale.x = trajectoryScaleMin;
			trajectory.localScale = scale;
		}
	}

	// ================================================================================================

	public override void ControlModeActivated () {
		ControlModeStarted();
	}

	public override void ControlModeDeactivated () {
		// Puts the boat back in the pose captured when fire mode started, undoing any drag that
		// did not end in a launch.
		cachedTransform.parent.position = startPullPos;
		cachedTransform.parent.forward = startPullDir;

		var notify = new Notification(NotificationType.OnStopControlModeFire, transform.parent.gameObject);
		NotificationCenter.PostNotification(notify);
	}

	// ================================================================================================

	void ControlModeStarted () {
		if (cachedTransform == null || cachedTransform.parent == null) {
			return;
		}

		startPullPos = cachedTransform.parent.position;
		startPullDir = cachedTransform.parent.forward;
		startPullRight = cachedTransform.parent.right;

		// Flattening keeps the pull and aim in the horizontal plane; the vector is not
		// renormalised afterwards.
		startPullDir.y = 0f;

		hasReachedThreshold = false;
		timer = 0.0f;

		var notify = new Notification(NotificationType.OnStartControlModeFire, cachedTransform.parent.gameObject);
		NotificationCenter.PostNotification(notify);

		EnableTrajectory(false);
	}

	public void EnableTrajectory (bool enable) {
		if (trajectory != null) {
			trajectory.renderer.enabled = enable;
		}
	}

	public override void StartTouch (Vector3 screenPos, LaunchControlsComponent launchControls) {
		// Records where on the boat's plane the finger landed, so later moves are measured from
		// that point and the boat does not jump to the finger.
		pullOffset = FindIntersectPoint(screenPos, startPullPos.y)-startPullPos;
		EnableTrajectory(true);
		startPullTime = Time.time;

		// rightAlpha grows as the touch lands further toward negative world z, reaching 1 at 20
		// units; e.g. z -10 gives 0.5 and pullSpeed 0.825, and positive z gives 1.
		var rightAlpha = Mathf.Max(0.0f, pullOffset.z/(-20.0f));
		pullSpeed = Mathf.Lerp(1.0f, 0.65f, rightAlpha);
	}

	public override void UpdateTouch (Vector3 screenPos, LaunchControlsComponent launchControls) {
		var newPullPos = FindIntersectPoint(screenPos, startPullPos.y);
		var delta = (newPullPos-startPullPos)-pullOffset;
		delta *= pullSpeed;
		// Splits the scaled drag into a backward part along -startPullDir and a sideways part
		// along startPullRight; back is clamped to 0–20 and side to ±10, so a forward drag gives
		// no pull.
		var backDist = Vector3.Dot(startPullDir, -delta);
		var rightDist = Vector3.Dot(startPullRight, delta);
		var clampedBackDist = Mathf.Clamp(backDist, 0.0f, MAX_PULL_DISTANCE);
		var clampedRightDist = Mathf.Clamp(rightDist, -MAX_PULL_DISTANCE*0.5f, MAX_PULL_DISTANCE*0.5f);
		delta = -startPullDir*clampedBackDist+startPullRight*clampedRightDist;
		// The range's corners lie beyond 20 (20 back and 10 right is about 22.4), so the combined
		// vector is shortened to 20.
		if (delta.sqrMagnitude > MAX_PULL_DISTANCE*MAX_PULL_DISTANCE) {
			delta = delta.normalized*MAX_PULL_DISTANCE;
		}
		// This reads pullDir before it is updated below, so it sees the previous frame's pull. The
		// flag latches until ControlModeStarted clears it.
		if (!PullDistBelowThreshold) {
			hasReachedThreshold = true;
		}
		
		pullDir = delta;
		var pos = startPullPos+pullDir;
		pos.y = cachedTransform.parent.position.y;
		cachedTransform.parent.position = pos;

		// Aims the boat at a point 15 units ahead of the start, so a sideways pull turns the nose
		// the other way; very small pulls leave the heading alone.
		if (delta.sqrMagnitude > 0.1f) {
			delta = (startPullPos+startPullDir*15.0f)-cachedTransform.parent.position;
			cachedTransform.parent.forward = delta.normalized;
		}

		// The backward distance as a fraction of the maximum, 0 to 1; e.g. 10 units back gives 0.5
		// and a trajectory scale of 37.5 with the default 25–50.
		pullAlpha = Vector3.Dot(-startPullDir, cachedTransform.parent.position-startPullPos)/MAX_PULL_DISTANCE;

		if (trajectory != null) {
			var scale = trajectory.localScale;
			scale.x = Mathf.Lerp(trajectoryScaleMin, trajectoryScaleMax, pullAlpha);
			trajectory.localScale = scale;
		}

		// Once the pull has latched and then returned inside the threshold, the timing is frozen
		// at zero and the timer restarts.
		if (ShouldShowMoveArrows) {
			timer = 0.0f;
			timingAlpha = 0.0f;
		}
		else {
			timer += Time.deltaTime;

			// With timingPeriod 2, cos(timer*2) swings between -1 and 1 every pi seconds, starting
			// at 1. Only the magnitude is eased by Utility.easeOutQuad, and then the sign is put
			// back.
			var activeTimeAlpha = Mathf.Cos(timer*timingPeriod);
			var sign = Mathf.Sign(activeTimeAlpha);
			timingAlpha = sign*Utility.easeOutQuad(0.0f, 1.0f, Mathf.Abs(activeTimeAlpha));
		}
	}

	public override void EndTouch (LaunchControlsComponent launchControls) {
		EnableTrajectory(false);
		float pullDuration = Time.time - startPullTime;

		// Don't launch if the boat hasn't been pulled back at all
		if (PullDistBelowThreshold || pullDuration < pullTimeThreshold) {
			(launchControls as LaunchBoatControlsSlingshot).SetCurrentMode((launchControls as LaunchBoatControlsSlingshot).placeMode);
			// Switching to place mode deactivates fire mode, which puts the boat back in its start
			// pose.
			return;
		}

		var launchDir = cachedTransform.parent.forward;
		launchDir.y = 0.0f;

		// e.g. pullAlpha 0.5 gives (50+300)/2 = 175.
		var mag = Mathf.Lerp(LAUNCH_MAG_MIN, LAUNCH_MAG_MAX, pullAlpha);

		// The sideways force comes from the timing band and is given a random sign of roughly even
		// odds. It is handed to the boat's ForceComponent before the launch impulse.
		forceRight = GetForceRightForTiming();
		forceRight *= (UnityEngine.Random.value > 0.5f ? 1.0f : -1.0f);
		var forceComp = cachedTransform.parent.gameObject.GetComponent<ForceComponent>();
		forceComp.ApplyForce(forceRight);
		launchControls.DoLaunch(startPullPos, launchDir.normalized, mag);
	}
	
	public Color GetColorForTiming () {
		var regionIndex = GetRegionIndexForTiming();
		var c = timingRegions[regionIndex].color;
		if (regionIndex > 0) {
			// Blends from this region toward the inner one according to where |timingAlpha| sits
			// between their bounds. With bounds 0.2 and 0.6 and a value of 0.5, the index is 1,
			// scaledAlpha is 0.25, and the colour moves 25% toward region 0.
			var scaledAlpha = Mathf.InverseLerp(timingRegions[regionIndex].alpha, timingRegions[regionIndex-1].alpha, AbsTimingAlpha);
			c = Color.Lerp(c, timingRegions[regionIndex-1].color, scaledAlpha);
		}
		return c;
	}
	
	private float GetMagMultiplierForTiming () {
		var regionIndex = GetRegionIndexForTiming();
		var m = timingRegions[regionIndex].magMutliplier;
		if (regionIndex > 0) {
			var scaledAlpha = Mathf.InverseLerp(timingRegions[regionIndex].alpha, timingRegions[regionIndex-1].alpha, AbsTimingAlpha);
			m = Mathf.Lerp(m, timingRegions[regionIndex-1].magMutliplier, scaledAlpha);
		}
		return m;
	}
	
	private float GetForceRightForTiming () {
		var regionIndex = GetRegionIndexForTiming();
		var m = timingRegions[regionIndex].forceRight;
		if (regionIndex > 0) {
			var scaledAlpha = Mathf.InverseLerp(timingRegions[regionIndex].alpha, timingRegions[regionIndex-1].alpha, AbsTimingAlpha);
			m = Mathf.Lerp(m, timingRegions[regionIndex-1].forceRight, scaledAlpha);
		}
		return m;
	}

	/// <summary>
	/// Returns the first region whose bound exceeds |timingAlpha|, or the last region if none does.
	/// With bounds 0.1, 0.4 and 1.01, a value of 0.3 gives 1. An empty list gives -1.
	/// </summary>
	public int GetRegionIndexForTiming () {
		var numRegions = timingRegions.Count;
		for (var i = 0 ; i < numRegions ; i++) {
			if (AbsTimingAlpha < timingRegions[i].alpha) {
				return i;
			}
		}
		return numRegions-1;
	}
}
