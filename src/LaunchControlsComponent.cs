/*
 * Base launch controller. Start records the parent boat's initial pose, and DoLaunch applies the
 * impulse and records where and how the launch happened. PopulateTurnLaunchData then turns those
 * records into the turn's launch data, relative to the initial pose.
 */
using UnityEngine;

public class LaunchControlsComponent : MonoBehaviour
{
	protected Vector3 initPos { get; private set; }
	protected Vector3 initRight { get; private set; }
	protected Vector3 initDir { get; private set; }
	protected Vector3 launchStartPos { get; private set; }
	protected Vector3 launchReleasePos { get; private set; }
	protected Vector3 launchDir { get; private set; }
	public float launchMag { get; private set; }

	/// <summary>
	/// A shared limit, read by place mode to clamp sideways placement to ±20.
	/// </summary>
	private static float MAX_PLACEMENT_DIST = 20.0f;
	public static float MaxPlacementDistance {
		get { return MAX_PLACEMENT_DIST; }
	}

	protected virtual void Start () {
		initPos = transform.parent.position;
		initRight = transform.parent.right;
		initDir = transform.parent.forward;
	}

	public void DoLaunch(Vector3 launchCenter, Vector3 dir, float mag)
	{
		// The release position is where the boat is now, while the start position is the caller's
		// centre; the slingshot passes its recorded start pose.
		launchReleasePos = transform.parent.position;
		launchStartPos = launchCenter;
		launchDir = dir;
		launchMag = mag;

		// Notify audio
		var notify = new Notification(NotificationType.OnBoatLaunch, transform.parent.gameObject);
		NotificationCenter.PostNotification(notify);

		if (Game.IsTutorial) {
			var launchNotify = new Notification(NotificationType.OnTutorialLaunchComplete, transform.parent.gameObject);
			NotificationCenter.PostNotification(launchNotify);
		}

		// Add force
		var rigidBody = transform.parent.rigidbody;

		// Multiplying by mass makes the impulse a velocity change of dir × mag; e.g. a unit
		// direction with magnitude 175 gives 175 units/s at any mass.
		rigidBody.AddForce(dir * mag * rigidBody.mass, ForceMode.Impulse);
		transform.parent.forward = dir;
		rigidBody.useGravity = true;
				
		// Wipe self and deconstruct all children
		AutoDestroyChildren.QueueForDestroy(gameObject);
	}
	
	public virtual void PopulateTurnLaunchData (TurnData turn) {
		// The launch centre's sideways offset along the boat's initial right axis.
		var launchPosition = Vector3.Dot(initRight, launchStartPos-initPos);

		// store the delta angle from the initial front vector of the boat to the current launch vector
		var launchDelta = Quaternion.FromToRotation(initDir, launchDir);
		// The yaw between the initial forward and the launch direction, in degrees from 0 to 360.
		var launchYaw = launchDelta.eulerAngles.y;

		// calculate how far we dragged this boat during placement
		var delta = launchReleasePos-initPos;

		turn.SetLaunchData(launchMag, launchPosition, launchYaw, delta);
	}
}
