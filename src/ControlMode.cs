/*
 * Abstract base for touch-driven control modes that a launch controller switches between and
 * forwards touch start, move and end to; its one shared helper maps a screen point onto a
 * horizontal world plane.
 */
using UnityEngine;

public abstract class ControlMode : MonoBehaviour {
	public abstract void ControlModeActivated ();
	public abstract void ControlModeDeactivated ();
	public abstract void StartTouch (Vector3 screenPos, LaunchControlsComponent launchControls);
	public abstract void UpdateTouch (Vector3 screenPos, LaunchControlsComponent launchControls);
	public abstract void EndTouch (LaunchControlsComponent launchControls);

	protected Vector3 FindIntersectPoint (Vector3 screenPos, float planeY) {
		var ray = Camera.main.ScreenPointToRay(screenPos);
		// Solves origin.y + t*dir.y = planeY for t; e.g. origin y 10, direction y -0.5 and plane 0
		// give t = 20. A ray parallel to the plane (dir.y 0) gives an infinite or NaN point.
		float distance = -(Vector3.Dot(ray.origin, Vector3.up)-planeY) / Vector3.Dot(ray.direction, Vector3.up);
		return ray.origin + (ray.direction * distance);
	}
}
