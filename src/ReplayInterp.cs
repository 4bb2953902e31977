/*
 * Smooths a child's motion when its parent boat is placed somewhere new. Update records the
 * child's world pose each frame. On the parent's placement notification, the jump from that
 * recorded pose is undone by offsetting the child locally. The child is then eased back to the
 * local pose captured in Awake. A placement that arrives while hasStarted is false is skipped
 * apart from setting the flag. Disabling snaps the child back to its initial local pose.
 */
using UnityEngine;
using System.Collections;

public class ReplayInterp : MonoBehaviour
{
    public float interpTime = 1f;

    public float minInterpDistance = 0.1f;
    public float maxInterpDistance = 5f;
    public float minInterpRot = 5f;

    public float interpDelay;

    private Transform cachedTransform;
    private Vector3 initialPos;
    private Quaternion initialRot;

    private Vector3 lastPosition;
    private Quaternion lastRotation;

    private bool hasStarted;

    void Awake()
    {
        cachedTransform = transform;
        initialPos = cachedTransform.localPosition;
        initialRot = cachedTransform.localRotation;

        lastPosition = cachedTransform.position;
        lastRotation = cachedTransform.rotation;
    }

    void OnEnable()
    {
        NotificationCenter.AddListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
    }

    void OnDisable()
    {
        NotificationCenter.RemoveListener(OnBoatPlaced, NotificationType.OnBoatPlaced);
        hasStarted = false;
        Reset();
    }

    void Start()
    {
        hasStarted = true;
    }

    private void Reset()
    {
        if (cachedTransform != null)
        {
            cachedTransform.localPosition = initialPos;
            cachedTransform.localRotation = initialRot;
        }
    }

    void Update()
    {
        // Store last transform
        lastPosition = cachedTransform.position;
        lastRotation = cachedTransform.rotation;
    }

    private void OnBoatPlaced(Notification notify)
    {
        GameObject boatPlaced = notify.userInfo as GameObject;
        // Requires the child to have a parent. Notifications for other boats are ignored.
        if (boatPlaced != cachedTransform.parent.gameObject)
        {
            return;
        }

        if (!hasStarted)
        // First time we're placed...don't do anything
        {
            hasStarted = true;
            return;
        }

        Vector3 posDiff = cachedTransform.position - lastPosition;
        Quaternion rotDiff = cachedTransform.rotation * Quaternion.Inverse(lastRotation);

        float dist = posDiff.magnitude;
        float yawDiff = Utility.NormalizeAngle(rotDiff.eulerAngles.y);
        // A jump of maxInterpDistance or more snaps without easing. Below minInterpDistance, only
        // a yaw change over minInterpRot is eased. For example, with the defaults, a distance of 2
        // eases, a distance of 6 snaps, and a distance of 0.05 eases only if yaw changed by more
        // than 5.
        bool interp = dist < maxInterpDistance;
        if (dist < minInterpDistance)
        {
            interp = Mathf.Abs(yawDiff) > minInterpRot;
        }

        if (interp)
        {
            // The jump is turned into a local offset and negated, so the child starts near where
            // it was drawn the frame before.
            Vector3 newOffset = cachedTransform.InverseTransformDirection(posDiff);
            Quaternion newRot = cachedTransform.localRotation * Quaternion.Inverse(rotDiff);
            // An easing still running would fight this one and snap the child when it ends.
            StopAllCoroutines();
            StartCoroutine(InterpFromOffset(-newOffset, newRot));
        }
    }

    private IEnumerator InterpFromOffset(Vector3 pos, Quaternion rot)
    {
        // Start at offset
        cachedTransform.localPosition = pos;
        cachedTransform.localRotation = rot;

        // The child holds the offset pose for interpDelay before easing begins.
        yield return new WaitForSeconds(interpDelay);

        float time = 0f;
        while (time < interpTime)
        {
            // alpha stays below 1 inside the loop, so the closing Reset sets the exact initial
            // pose.
            float alpha = time / interpTime;
            cachedTransform.localPosition = Utility.easeInOutQuad(pos, initialPos, alpha);
            cachedTransform.localRotation = Quaternion.Slerp(rot, initialRot, alpha);

            yield return null;
            time += Time.deltaTime;
        }

        Reset();
    }
}
