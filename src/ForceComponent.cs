/*
 * Pushes a boat sideways and yaws it while it moves fast along world z, in the direction given to
 * ApplyForce. The component disables itself in Start and is switched on by ApplyForce. FixedUpdate
 * scales the stored force by forward speed. The component turns itself off once that speed falls
 * back below the threshold or the boat hits a faction object.
 */
using UnityEngine;

public class ForceComponent : MonoBehaviour
{
    public float ForwardVelocityThreshold = 10f;
    public float ForceMultiplier = 0.15f;
    private Vector3 forceRight;
    private float torque;

    private float lastForwardVel;

    private bool hasStarted;

    void Start()
    {
        hasStarted = true;
        enabled = false;
    }

    void OnDisable()
    {
        if (hasStarted && enabled)
        {
            enabled = false;
        }
    }

    public void ApplyForce(float mag)
    {
        // Near-zero magnitudes are ignored and leave the enabled state unchanged.
        if (Mathf.Abs(mag) < 0.01f)
        {
            return;
        }
        forceRight = transform.right * mag;
        torque = forceRight.magnitude;
        // The torque sign is the opposite of the force's x direction, so a push toward +x gives
        // negative yaw.
        torque *= (forceRight.x > 0f) ? -1f : 1f;
        enabled = true;
    }

    void FixedUpdate()
    {
        float forwardVel = Mathf.Abs(rigidbody.velocity.z);

        if (forwardVel > ForwardVelocityThreshold)
        {
            Vector3 force = forceRight * forwardVel * ForceMultiplier;
            // With mag 1, speed 20 and multiplier 0.15, the force is 3 units and the torque is
            // 0.75.
            float tor = torque * forwardVel * ForceMultiplier * 0.25f;

            rigidbody.AddForce(force, ForceMode.Force);
            rigidbody.AddTorque(0f, tor, 0f, ForceMode.Force);
        }
        else if (lastForwardVel > ForwardVelocityThreshold)
        {
            enabled = false;
        }
        lastForwardVel = forwardVel;
    }

    private void OnCollisionEnter(Collision collision)
    {
        GameObject other = collision.gameObject;
        if (other == null || other.GetComponent<FactionComponent>() == null)
        {
            return;
        }
        enabled = false;
    }
}
