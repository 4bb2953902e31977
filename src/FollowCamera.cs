/*
 * Drives a camera that eases toward either a followed object or a fixed pose, and game
 * notifications decide which. Awake subscribes handlers that set the followed transform, offset,
 * damping and target field of view. Each LateUpdate then smooths position with SmoothDamp,
 * rotation with RotateTowards and field of view with MoveTowards toward those targets, and adds a
 * decaying random shake while one is active. Start records the starting pose and field of view,
 * which Reset and the return from the view board restore. While it follows in full mode, the
 * damping eases from the launch values back to the normal ones.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
	public Transform viewBoardTransform;
	
	/// <summary>
	/// Offset applied on boat launch; initialTargetOffset is used in every other following mode.
	/// </summary>
	public Vector3 followTargetOffset = new Vector3(0.0f, 40.0f, 50.0f);
	public Vector3 targetPointOffset = new Vector3(0.0f, 10.0f, 0.0f);
	public Vector3 initialTargetOffset = new Vector3(0.0f, 52.75f, 59.5f);
	public float interpPosDamping = 1.25f;
	public float interpRotDamping = 1.25f;
	public float interpPosDampingStartFollow = 10.0f;
	public float interpRotDampingStartFollow = 10.0f;
	public float interpFOVSpeed = 25.0f;
	public float followFOV = 75.0f;
	
	private Camera theCamera;
	private Transform followTrans;
	/// <summary>
	/// When this reports a fall, LateUpdate stops updating the targets, so the camera settles at
	/// its last target instead of tracking the fall.
	/// </summary>
	private FallDetect followFallDetect;
	private Vector3 targetOffset;
	/// <summary>
	/// When set, only the position tracks the followed object; the rotation target and the damping
	/// values are left unchanged.
	/// </summary>
	private bool followPositionOnly;
	/// <summary>
	/// While true, LateUpdate leaves the camera untouched; OnRestartLevel clears it.
	/// </summary>
	private bool isTransitioning;
	
	private Vector3 targetPosition;
	private Vector3 initialTargetPosition;
	private Quaternion targetRotation;
	private Quaternion initialTargetRotation;
	/// <summary>
	/// The smoothed rotation is kept apart from transform.rotation so the shake added to the
	/// transform is overwritten next frame and never feeds back into smoothing.
	/// </summary>
	private Quaternion realRotation;
	
	/// <summary>
	/// Current smoothing times; launch raises them and LateUpdate moves them back toward the
	/// inspector values.
	/// </summary>
	private float realInterpPosDamping;
	private float realInterpRotDamping;
	/// <summary>
	/// Velocities carried between frames by SmoothDamp, which needs them to persist.
	/// </summary>
	private Vector3 currentVel;
	private float currentRotVel;
	
	private float initialFOV;
	private float targetFOV;
	
	private bool cameraShakeActive;
	private float cameraShakeMag;
	private float cameraShakeDecay;
	
	/// <summary>
	/// Object that was followed before the view board opened, restored by OnStopViewBoard.
	/// </summary>
	private GameObject cachedFollowTarget;
	private bool hasStarted;
	
	public Vector3 InitialTargetPosition { get { return initialTargetPosition; } }
	public Quaternion InitialTargetRotation { get { return initialTargetRotation; } }
	public float InitialFOV { get { return initialFOV; } }
	public bool HasStarted { get { return hasStarted; } }
	
	private void Awake()
	{
		// OnDestroy removes these same pairs, relying on delegates for the same method and target
		// comparing equal.
		NotificationCenter.AddListener(new OnNotificationDelegate( OnBoatSpawn ), NotificationType.OnBoatSpawn );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnBoatLaunch ), NotificationType.OnBoatLaunch );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnStartControlModePlace ), NotificationType.OnStartControlModePlace );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnStartControlModeFire ), NotificationType.OnStartControlModeFire );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnStartViewBoard ), NotificationType.OnStartViewBoard );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnStopViewBoard ), NotificationType.OnStopViewBoard );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnRestartLevel ), NotificationType.OnRestartLevel );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
		NotificationCenter.AddListener(new OnNotificationDelegate( OnRoundOver ), NotificationType.OnRoundOver );
		
		theCamera = GetComponent<Camera>();
	}
	
	private void OnDestroy()
	{
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnBoatSpawn ), NotificationType.OnBoatSpawn );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnBoatLaunch ), NotificationType.OnBoatLaunch );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnStartControlModePlace ), NotificationType.OnStartControlModePlace );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnStartControlModeFire ), NotificationType.OnStartControlModeFire );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnStartViewBoard ), NotificationType.OnStartViewBoard );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnStopViewBoard ), NotificationType.OnStopViewBoard );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnRestartLevel ), NotificationType.OnRestartLevel );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnReturnMainMenu ), NotificationType.OnReturnMainMenu );
		NotificationCenter.RemoveListener(new OnNotificationDelegate( OnRoundOver ), NotificationType.OnRoundOver );
	}
	
	private void Start()
	{
		// Seeding every target from the current transform makes the first LateUpdate start from
		// rest instead of snapping.
		realRotation = transform.rotation;
		targetOffset = initialTargetOffset;
		targetPosition = transform.position;
		targetRotation = realRotation;
		
		initialTargetPosition = transform.position;
		initialTargetRotation = transform.rotation;
		
		realInterpPosDamping = interpPosDamping;
		realInterpRotDamping = interpRotDamping;
		
		initialFOV = theCamera.fieldOfView;
		targetFOV = initialFOV;
		
		StartFollowing( null );
		
		hasStarted = true;
	}
	
	private void LateUpdate()
	{
		if( isTransitioning )
			return;
		
		// A fall freezes the targets, but the smoothing below still runs toward the last ones.
		bool isFalling = followFallDetect != null && followFallDetect.HasTriggeredFall;
		if( followTrans != null && !isFalling )
		{
			targetPosition = followTrans.position + targetOffset;
			
			if( !followPositionOnly )
			{
				// Points from the camera target back to the followed point raised by
				// targetPointOffset; with offsets (0,40,50) and (0,10,0) this is (0,-30,-50),
				// looking down and back.
				Vector3 lookDirection = followTrans.position - targetPosition + targetPointOffset;
				targetRotation = Quaternion.LookRotation( lookDirection );
				
				// Relaxes damping at 10 per second for position and 5 for rotation, so the launch
				// value of 10 returns to 1.25 in 0.875 s and 1.75 s.
				realInterpPosDamping = Mathf.MoveTowards( realInterpPosDamping, interpPosDamping, Time.deltaTime * 10.0f );
				realInterpRotDamping = Mathf.MoveTowards( realInterpRotDamping, interpRotDamping, Time.deltaTime * 5.0f );
			}
		}
		
		transform.position = Vector3.SmoothDamp( transform.position, targetPosition, ref currentVel, realInterpPosDamping );
		
		float angle = Quaternion.Angle( realRotation, targetRotation );
		// SmoothDamp moves from 0.1 toward the remaining angle, so a larger gap gives a larger
		// degree step; the 0.01 floor keeps rotation progressing.
		float step = Mathf.Max( 0.01f, Mathf.SmoothDamp( 0.1f, angle, ref currentRotVel, realInterpRotDamping ) );
		realRotation = Quaternion.RotateTowards( realRotation, targetRotation, step );
		transform.rotation = realRotation;
		
		float currentFOV = theCamera.fieldOfView;
		// FOV moves at interpFOVSpeed degrees per second, e.g. 60 to 75 at 25 takes 0.6 s.
		theCamera.fieldOfView = Mathf.MoveTowards( currentFOV, targetFOV, interpFOVSpeed * Time.deltaTime );
		
		// Shake goes after transform.rotation is set, so it only offsets this frame's orientation.
		if( cameraShakeActive )
		{
			ApplyCameraShake();
		}
	}
	
	private void ApplyCameraShake()
	{
		// Random pitch and yaw up to the current magnitude in degrees; z is zeroed so the camera
		// never rolls.
		Vector3 shake = Random.insideUnitSphere * cameraShakeMag;
		shake.z = 0.0f;
		transform.rotation *= Quaternion.Euler( shake );
		
		// Linear decay: magnitude 2 over 0.5 s gives decay 4 per second and ends the shake after
		// 0.5 s.
		cameraShakeMag -= cameraShakeDecay * Time.deltaTime;
		if( cameraShakeMag <= 0.0f )
		{
			cameraShakeActive = false;
		}
	}
	
	public void StartCameraShake( float mag, float time )
	{
		cameraShakeActive = true;
		cameraShakeMag = mag;
		cameraShakeDecay = mag / time;
	}
	
	/// <summary>
	/// A null object keeps whatever is currently followed; a real one also clears position-only
	/// mode and restores the default offset.
	/// </summary>
	private void StartFollowing( GameObject obj )
	{
		if( obj == null )
			return;
		
		followTrans = obj.transform;
		followFallDetect = obj.GetComponent<FallDetect>();
		followPositionOnly = false;
		targetOffset = initialTargetOffset;
	}
	
	/// <summary>
	/// Targets are left where they are, so the camera eases to rest at its last target.
	/// </summary>
	private void StopFollowing()
	{
		followTrans = null;
		followFallDetect = null;
	}
	
	private void OnBoatSpawn( Notification note )
	{
		Reset();
	}
	
	private void OnStartControlModePlace( Notification note )
	{
		StartFollowing( note.userInfo as GameObject );
		// Set after StartFollowing, which would otherwise clear it.
		followPositionOnly = true;
	}
	
	private void OnStartControlModeFire( Notification note )
	{
		StopFollowing();
	}
	
	/// <summary>
	/// Only acts while following; the target is cached so it can be followed again when the board
	/// closes.
	/// </summary>
	private void OnStartViewBoard( Notification note )
	{
		if( followTrans == null )
			return;
		
		cachedFollowTarget = followTrans.gameObject;
		StopFollowing();
		
		targetPosition = viewBoardTransform.position;
		targetRotation = viewBoardTransform.rotation;
	}
	
	private void OnStopViewBoard( Notification note )
	{
		// A null cached target leaves nothing followed, but rotation still returns to the starting
		// orientation.
		StartFollowing( cachedFollowTarget );
		cachedFollowTarget = null;
		followPositionOnly = true;
		targetRotation = initialTargetRotation;
	}
	
	private void OnRoundOver( Notification note )
	{
		Reset();
	}
	
	private void OnBoatLaunch( Notification note )
	{
		// Start-follow damping makes the camera lag at first, and LateUpdate relaxes it; the
		// offset overrides the one StartFollowing just set.
		StartFollowing( note.userInfo as GameObject );
		
		realInterpPosDamping = interpPosDampingStartFollow;
		realInterpRotDamping = interpRotDampingStartFollow;
		targetFOV = followFOV;
		targetOffset = followTargetOffset;
	}
	
	public void OnRestartLevel( Notification notify )
	{
		Reset();
		// Restart is the one path that also clears the transitioning flag.
		isTransitioning = false;
	}
	
	public void OnReturnMainMenu( Notification notify )
	{
		Reset();
	}
	
	/// <summary>
	/// Eases the camera back to its starting pose and field of view, restores normal damping and
	/// cancels any shake.
	/// </summary>
	private void Reset()
	{
		StopFollowing();
		
		targetOffset = initialTargetOffset;
		targetPosition = initialTargetPosition;
		targetRotation = initialTargetRotation;
		realInterpPosDamping = interpPosDamping;
		realInterpRotDamping = interpRotDamping;
		targetFOV = initialFOV;
		
		cameraShakeActive = false;
		cameraShakeMag = 0.0f;
	}
}
