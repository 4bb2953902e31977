/*
 * Tracks whether a boat has come to rest after a launch or placement. Notifications for this
 * object set flags and start a coroutine that samples horizontal velocity every quarter second.
 * The first time a launched boat goes from moving to stopped, it posts OnLaunchedBoatStopped once.
 * IsStopped is true whenever FallDetect reports a fall, and otherwise stays false until the boat
 * has been launched or placed.
 */
using UnityEngine;
using System.Collections;

public class StopDetect : MonoBehaviour
{
    public float StopThreshold = 0.5f;

    public FallDetect fallDetect;

    private bool isStopped;
    private bool wasLaunched;
    private bool wasPlaced;
    private bool hasStoppedSinceLaunch;

    public bool IsStopped
    {
        // A fallen boat always counts as stopped.
        get { return fallDetect.HasTriggeredFall || (isStopped && (wasLaunched || wasPlaced)); }
    }

    public bool HasStoppedSinceLaunch
    {
        get { return hasStoppedSinceLaunch; }
    }

    private Rigidbody thisRigidBody;

    void OnEnable()
    {
        NotificationCenter.AddListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
        NotificationCenter.AddListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
    }

    void OnDisable()
    {
        NotificationCenter.RemoveListener(OnBoatLaunch, NotificationType.OnBoatLaunch);
        NotificationCenter.RemoveListener(OnBoatPlaced, NotificationType.OnBoatPlaced);

        Reset();
    }

    private void Reset()
    {
        isStopped = false;
        wasLaunched = false;
        wasPlaced = false;
        hasStoppedSinceLaunch = false;
    }

    void Start()
    {
        thisRigidBody = rigidbody;
    }

    void OnBehaviorForceStarted()
    {
        StartCoroutine(PeriodicCheckStopped());
    }

    public void ClearVelocity()
    {
        // Leaves velocity untouched once the boat has fallen.
        if(fallDetect.HasTriggeredFall)
		{
			return;
		}

        thisRigidBody.velocity = Vector3.zero;
    }

    IEnumerator PeriodicCheckStopped()
    {
        // Each notification starts another sampling coroutine, and these can run side by side. The
        // loop exits after the component is disabled.
        while (enabled)
        {
            yield return new WaitForSeconds(0.25f);

            // This reads IsStopped, which is true after a fall, so a fallen boat never posts the
            // stopped notification.
            bool wasStopped = IsStopped;

            // Check velocity on both x and z axis:
            isStopped =
                Mathf.Abs(thisRigidBody.velocity.x) < StopThreshold &&
                Mathf.Abs(thisRigidBody.velocity.z) < StopThreshold;

            if (!wasStopped && isStopped && wasLaunched && !hasStoppedSinceLaunch)
            {
                hasStoppedSinceLaunch = true;

                Notification note = new Notification(NotificationType.OnLaunchedBoatStopped, gameObject);
                NotificationCenter.PostNotification(note);
            }
        }
        yield return null;
    }

    public void OnBoatLaunch(Notification notify)
    {
        GameObject boatThatsLaunching = (GameObject)notify.userInfo;
        if (gameObject == boatThatsLaunching)
        {
            wasLaunched = true;
            StartCoroutine(PeriodicCheckStopped());
        }
    }

    public void OnBoatPlaced(Notification notify)
    {
        GameObject boatThatsBeingPlaced = (GameObject)notify.userInfo;
        if (gameObject == boatThatsBeingPlaced)
        {
            wasPlaced = true;
            StartCoroutine(PeriodicCheckStopped());
        }
    }
}
