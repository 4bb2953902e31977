/*
 * Drives this object's particle emission from the horizontal speed of a tracked rigidbody. While
 * enabled it listens for boat spawn and fall notifications. A spawn whose boat is the tracked
 * body's object turns emission on, and a fall for that boat, or disabling the component, sets the
 * rate to zero and turns it off. While it is on, Update maps speed to rate and size and turns
 * particles toward the direction of travel.
 */
using UnityEngine;

public class ParticleRateBySpeed : MonoBehaviour
{
	public Rigidbody baseRigidBody;
	public float minRate;
	public float maxRate = 10;
	public float minSize = 1;
	public float maxSize = 1;
	public float minSpeed;
	public float maxSpeed = 10;
	public float rateVariance = 1;
	
	private bool isActive;
    private void OnEnable()
    {
        NotificationCenter.AddListener( new OnNotificationDelegate( OnBoatSpawn ), NotificationType.OnBoatSpawn );
        NotificationCenter.AddListener( new OnNotificationDelegate( OnFall ), NotificationType.OnFall );
    }
    private void OnDisable()
    {
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnBoatSpawn ), NotificationType.OnBoatSpawn );
        NotificationCenter.RemoveListener( new OnNotificationDelegate( OnFall ), NotificationType.OnFall );

		particleSystem.emissionRate = 0;
		isActive = false;
    }

	void Start()
	{
		particleSystem.emissionRate = 0;
	}

    public void OnBoatSpawn( Notification notify )
    {
		// userInfo must hold a GameObject, or the cast throws.
		GameObject boat = (GameObject)notify.userInfo;
		
		if( baseRigidBody.gameObject == boat )
		{
			isActive = true;
		}
    }
	
    public void OnFall( Notification notify )
    {
		GameObject boat = (GameObject)notify.userInfo;
		
		if( baseRigidBody.gameObject == boat )
		{
			particleSystem.emissionRate = 0;
			isActive = false;
		}
    }
	
	void Update()
	{
		if( isActive == false ) { return; }
		
		Vector3 velocity = baseRigidBody.velocity;
		velocity.y = 0;//NOTE: Ignore vertical velocity
		float speed = velocity.magnitude;
		
		// InverseLerp clamps to 0..1; with minSpeed 0 and maxSpeed 10, speed 5 gives t 0.5, so the
		// defaults give a rate of 5 plus a sine swing of up to rateVariance.
		float t = Mathf.InverseLerp( minSpeed, maxSpeed, speed );
			
		particleSystem.emissionRate = Mathf.Lerp( minRate, maxRate, t ) + Mathf.Sin( Time.time ) * rateVariance;
		particleSystem.startSize = Mathf.Lerp( minSize, maxSize, t );
		
		float rotation = transform.rotation.eulerAngles.y;
		
		// At speeds of 2 or below the object's own yaw is kept instead of the travel direction.
		if( speed > 2 )
		{
			rotation = Quaternion.LookRotation( velocity.normalized, Vector3.up ).eulerAngles.y;
		}

		// startRotation takes radians, so the yaw, shifted by 90 degrees, is converted from
		// degrees.
		particleSystem.startRotation = Mathf.Deg2Rad * ( rotation - 90 );
	}
}
