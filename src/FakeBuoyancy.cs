/*
 * Fakes a boat floating on waves by tilting its transform rather than applying forces. Each
 * buoyancy point gets a damped spring whose offset chases a target height. Over the water, that
 * target is the top of the water volume plus a sine wave. Off the edge, the target sits below the
 * point so it sinks. FixedUpdate composes the rotations the springs imply on top of the initial
 * rotation. Initialize must run before FixedUpdate reads waterVolume and springs. Once FallDetect
 * reports a fall, every point counts as off water.
 */
using UnityEngine;
using System.Collections.Generic;

public class FakeBuoyancy : MonoBehaviour
{
    /// <summary>
    /// refPoint is a local-space point. position is its vertical offset, kept within plus or minus
    /// maxSpringDist, and velocity is that offset's rate of change.
    /// </summary>
    [System.Serializable]
    private class Spring
    {
        public Vector3 refPoint;
        public float position;
        public float velocity;
    }

    public Rigidbody theRigidBody;
    public FallDetect fallDetect;
    public List<Vector3> buoyancyPoints = new List<Vector3>();

    public float maxSpringDist = 1f;
    public float springStrength = 1f;
    public float springDamping = 0.1f;
    public float velocityFactor = 0.1f;

    public float waterDepthOffEdge = 2.0f;

    public float waveAmplitude = 1.0f;
    public float waveAmplitudeOffEdge = 1.0f;
    public float waveFrequencyX = 1.0f;
    public float waveFrequencyZ = 1.0f;

    private bool initialized;
    private Bounds waterVolume;
    private Quaternion initialRotation;
    private Quaternion lastRotation;
    private Quaternion rotVel = Quaternion.identity;
    private List<Spring> springs = new List<Spring>();
    /// <summary>
    /// The on-water count from the previous step, used to decide whether off-edge points get the
    /// extra tilt.
    /// </summary>
    private int lastNumOnWater;

	private bool lastHasFallen = false;

	#region MonoBehavior

	// Listens while disabled too, so placing the boat can turn the script back on.
	private void Awake()
	{
		NotificationCenter.AddListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
	}
	
	private void OnDestroy()
	{
		NotificationCenter.RemoveListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
	}
	
	private void OnDisable()
	{
        Reset();
	}

	private void OnBoatPlaced(Notification notify)
	{
		GameObject placedBoat = notify.userInfo as GameObject;
        // If this boat wasn't just placed, ignore:
        if (placedBoat != theRigidBody.gameObject)
        {
            return;
        }
        // Re-initialising is harmless because Initialize returns early after its first run, so
        // springs are never duplicated.
        if (!enabled || lastHasFallen)
		{
			Initialize();
			ResetRotation();
            // If we haven't started yet, just re-enable script...otherwise all Start code will be re-run
            enabled = true;
		}
	}

    void Start()
    {
		Initialize();
    }

    private void Reset()
    {
        ResetRotation();
        rotVel = Quaternion.identity;
        lastNumOnWater = 0;
		lastHasFallen = false;
    }

    private void Initialize()
    {
        if (initialized)
            return;

        initialized = true;
        initialRotation = transform.localRotation;
        // Requires an object tagged WaterVolume with a collider. Only its bounds at this moment
        // are kept, so later changes to the volume are not seen.
        waterVolume = GameObject.FindGameObjectWithTag("WaterVolume").collider.bounds;

        foreach (Vector3 buoyPoint in buoyancyPoints)
        {
            Spring spring = new Spring();
            spring.refPoint = buoyPoint;

            springs.Add(spring);
        }
    }

    private void ResetRotation()
    {
        transform.localRotation = initialRotation;

        foreach (Spring spring in springs)
        {
            spring.position = 0f;
            spring.velocity = 0f;
        }
    }
	#endregion

    public void ApplyImpulse()
    {
        // Kicks the first two springs with the same random velocity of magnitude 0.25 to 0.75 and
        // random sign. With fewer than two springs, it does nothing.
        if (springs.Count < 2)
        {
            return;
        }
        float impulse = Random.Range(0.25f, 0.75f);
        impulse *= Random.value > 0.5f ? 1f : -1f;
        springs[0].velocity += impulse;
        springs[1].velocity += impulse;
    }

    private bool IsPointOnWater2D(Vector3 pos)
    {
		if (fallDetect.HasTriggeredFall)
		{
			return false;
		}
        // Only x and z are tested, so the point's height is ignored. Points exactly on the bounds
        // count as on water.
        if (pos.x <= waterVolume.max.x && pos.x >= waterVolume.min.x
            && pos.z <= waterVolume.max.z && pos.z >= waterVolume.min.z)
        {
            return true;
        }
        return false;
    }

    private float GetWaterOffsetAtPoint2D(Vector3 pos, bool isOnWater)
    {
        // The sum of two sines lies within plus or minus 2 times the amplitude, so an amplitude of
        // 1 gives offsets from -2 to 2.
        float offsetX = Mathf.Sin(pos.x + pos.z + Time.fixedTime * waveFrequencyX);
        float offsetZ = Mathf.Sin(pos.z + Time.fixedTime * waveFrequencyZ);
        float amplitude = isOnWater ? waveAmplitude : waveAmplitudeOffEdge;

        return (offsetX + offsetZ) * amplitude;
    }

	void Update()
	{
		lastHasFallen = fallDetect.HasTriggeredFall;
	}

    void FixedUpdate()
    {
        // Each step starts from the initial rotation, so tilts never accumulate across steps.
        Quaternion finalRot = initialRotation;

        Vector3 inverseVel = theRigidBody.velocity;
        inverseVel.y = 0f;
        // This is the horizontal velocity in local space. Its dot product with a refPoint is
        // positive for points lying in the direction of travel and negative for those behind.
        inverseVel = transform.InverseTransformDirection(inverseVel);
        // Update all buoyancy points:
        int numOnWater = 0;
        foreach (Spring spring in springs)
        {
            Vector3 worldPos = transform.TransformPoint(spring.refPoint);
            worldPos.y += spring.position;

            float rearWeight = Vector3.Dot(inverseVel, spring.refPoint);

            bool isOnWater = IsPointOnWater2D(worldPos);
            numOnWater += isOnWater ? 1 : 0;
            // Off water, the target is waterDepthOffEdge below the point's current height, so the
            // spring keeps pulling that point downward.
            float surfaceY = isOnWater ? waterVolume.max.y : worldPos.y - waterDepthOffEdge;
            // When at most one point was on water last step, off-edge targets shift further with
            // velocity and with the point's world z distance from the boat. For example, a point 2
            // units ahead in z raises its target by 1.5.
            if (!isOnWater && lastNumOnWater <= 1)
            {
                surfaceY += rearWeight * -0.025f + (worldPos.z - transform.position.z) * 0.75f;
            }
            surfaceY += GetWaterOffsetAtPoint2D(worldPos, isOnWater);

            float desiredOffset = surfaceY - worldPos.y;
            desiredOffset += rearWeight * velocityFactor;

            // Explicit Euler step: acceleration is (target minus position) times strength, minus
            // velocity times damping. Velocity and then position are integrated over the fixed
            // timestep.
            float springAccel = (desiredOffset - spring.position) * springStrength;
            springAccel -= spring.velocity * springDamping;


            spring.velocity += springAccel * Time.fixedDeltaTime;
            spring.position += spring.velocity * Time.fixedDeltaTime;

            // The clamp limits position but leaves velocity as it is.
            spring.position = Mathf.Clamp(spring.position, -maxSpringDist, maxSpringDist);

            worldPos = spring.refPoint;
            worldPos.y += spring.position;

            // Rotates refPoint onto its displaced point. These are composed in list order, and
            // quaternion products are not commutative, so reordering buoyancyPoints changes the
            // result.
            finalRot *= Quaternion.FromToRotation(spring.refPoint, worldPos);
        }
        // Above y -5, the spring result is applied and the per-step change is smoothed into
        // rotVel. Below that height, the springs are ignored and the boat keeps turning by rotVel
        // every step.
        if (transform.position.y > -5f)
        {
            transform.localRotation = finalRot;

            Quaternion rotDiff = finalRot * Quaternion.Inverse(lastRotation);
            rotVel = Quaternion.Lerp(rotVel, rotDiff, 0.75f);
            lastRotation = finalRot;
        }
        else
        {
            finalRot = transform.localRotation;
            finalRot *= rotVel;
            transform.localRotation = finalRot;
        }

        lastNumOnWater = numOnWater;
    }
}
