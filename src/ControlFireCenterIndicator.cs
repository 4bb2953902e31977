/*
 * Shows this object's renderer while a boat is in fire mode and hides it otherwise. Awake
 * subscribes to the fire-start notification and to five other notifications that all hide it, and
 * OnDestroy removes the same six subscriptions. The start handler also slides the indicator along
 * world x to line up with the boat sent as the notification payload, leaving its y and z
 * unchanged.
 */
using UnityEngine;

public class ControlFireCenterIndicator : MonoBehaviour {
	private Transform cachedTransform;

	void Awake () {
		NotificationCenter.AddListener(OnStartControlModeFire, NotificationType.OnStartControlModeFire);
		NotificationCenter.AddListener(OnStopControlModeFire, NotificationType.OnStopControlModeFire);
		NotificationCenter.AddListener(OnStopControlModeFire, NotificationType.OnReturnMainMenu);
		NotificationCenter.AddListener(OnStopControlModeFire, NotificationType.OnBoatPlaced);
		NotificationCenter.AddListener(OnStopControlModeFire, NotificationType.OnResetGameState);
		NotificationCenter.AddListener(OnStopControlModeFire, NotificationType.OnTurnFinished);

		// Hidden until a fire-start notification arrives.
		renderer.enabled = false;
		cachedTransform = transform;
	}

	void OnDestroy () {
		NotificationCenter.RemoveListener(OnStartControlModeFire, NotificationType.OnStartControlModeFire);
		NotificationCenter.RemoveListener(OnStopControlModeFire, NotificationType.OnStopControlModeFire);
		NotificationCenter.RemoveListener(OnStopControlModeFire, NotificationType.OnReturnMainMenu);
		NotificationCenter.RemoveListener(OnStopControlModeFire, NotificationType.OnBoatPlaced);
		NotificationCenter.RemoveListener(OnStopControlModeFire, NotificationType.OnResetGameState);
		NotificationCenter.RemoveListener(OnStopControlModeFire, NotificationType.OnTurnFinished);
	}

	public void OnStartControlModeFire(Notification notify) {
		renderer.enabled = true;
		// Expects the payload to be the boat GameObject, which is what ControlModeFire posts (its
		// parent object).
		GameObject boat = notify.userInfo as GameObject;

		var pos = cachedTransform.position;
		pos.x = boat.transform.position.x;
		cachedTransform.position = pos;
	}

	public void OnStopControlModeFire(Notification notify) {
		renderer.enabled = false;
	}
}
