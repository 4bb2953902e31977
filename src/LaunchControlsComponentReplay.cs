/*
 * Replays a recorded turn from TurnData by moving the launching object through the same steps. It
 * slides sideways to the recorded position, turns to the recorded direction and pulls back to the
 * recorded release point. It then applies the recorded sideways force and finally calls DoLaunch
 * with the recorded power. InitWithTurn stores the turn and starts the coroutine, so Accuracy and
 * WasPerfectLaunch need it to have run first.
 */
using UnityEngine;
using System.Collections;

public class LaunchControlsComponentReplay : LaunchControlsComponent {
    
    
    private TurnData turnData;

    public LaunchControlsComponentReplay() {}

    public float Accuracy {
        get { return this.turnData.GetAccuracy(); }
    }

    public bool WasPerfectLaunch {
        get { return this.turnData.WasPerfectLaunch(); }
    }

    public void InitWithTurn(TurnData turnData) {
        this.turnData = turnData;
        StartCoroutine(DoReplay());
    }

    private IEnumerator DoReplay() {
        yield return new WaitForSeconds(1f);

        Transform parentTransform = transform.parent;
        Vector3 startPos = parentTransform.position;
        Vector3 right = parentTransform.right;

        // Slide sideways to the recorded launch position.
        float launchRightDist = this.turnData.GetLaunchPosition();
        // Slides at 20 units per second, e.g. 10 units takes 0.5 seconds; distances of 0.2 or less
        // skip the slide.
        float positionTime = Mathf.Abs(launchRightDist) / 20f;
        float positionAlpha = 0f;
        while (positionAlpha < 1f && positionTime > 0.01f) {
            positionAlpha += Time.deltaTime / positionTime;
            parentTransform.position = startPos + right * positionAlpha * launchRightDist;
            yield return null;
        }
        // Snaps to the exact spot, since alpha can pass 1 on the last frame.
        parentTransform.position = startPos + right * launchRightDist;
        Vector3 launchPos = parentTransform.position;

        yield return new WaitForSeconds(0.5f);

        // Turn to the recorded launch direction.
        Vector3 initRotEuler = parentTransform.rotation.eulerAngles;
        Vector3 launchRotEuler = initRotEuler;
        // The recorded direction is added to the current yaw, in degrees.
        launchRotEuler.y += this.turnData.GetLaunchDirection();
        parentTransform.rotation = Quaternion.Euler(launchRotEuler);

        Vector3 launchDir = parentTransform.forward;
        launchDir.y = 0f;

        // Pull back to the recorded release point.
        Vector3 releasePosition = startPos + this.turnData.GetReleaseOffset();
        Vector3 releaseOffset = releasePosition - launchPos;
        float pullbackTime = 0.5f;
        float pullBackAlpha = 0f;
        while (pullBackAlpha < 1f) {
            pullBackAlpha += Time.deltaTime / pullbackTime;
            parentTransform.position = launchPos + releaseOffset * pullBackAlpha;
            yield return null;
        }
        parentTransform.position = releasePosition;

        yield return new WaitForSeconds(0.25f);

        ForceComponent forceComp = parentTransform.gameObject.GetComponent<ForceComponent>();
        forceComp.ApplyForce(this.turnData.GetLaunchForceRight());

        float launchPower = this.turnData.GetLaunchPower();
        // Launches from the slid-to position, not from the release point.
        DoLaunch(launchPos, launchDir.normalized, launchPower);
    }
}
