/*
 * Drives a computer-controlled launch through coroutines that act out the moves a player would
 * make. On Start it picks a sideways placement, an aim direction and a pullback strength, wanders
 * a few times, and slides to the placement. It then pulls back, applies an accuracy value through
 * the ForceComponent and calls the inherited DoLaunch. A large score difference from TurnManager
 * widens the aim spread and shifts the accuracy range.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaunchControlsComponentAI : LaunchControlsComponent {

    /// <summary>
    /// Set once per launch by GetAccuracy and passed to ForceComponent.ApplyForce.
    /// </summary>
    private float accuracy;
    private float moveAdjustmentRange = 5f;
    private int moveAdjustmentsMax = 3;
    private float moveTimeMin = 0.75f;
    private float moveTimeMax = 1.25f;
    private float pullbackTimeMin = 0.4f;
    private float pullbackTimeMax = 0.8f;
    private float aimAtBoatChance = 0.1f;

    public float Accuracy {
        get { return this.accuracy; }
    }

    protected override void Start() {
        base.Start();
        StartCoroutine(LaunchBoat());
    }

    private IEnumerator LaunchBoat() {
        Transform parentTransform = transform.parent;
        Vector3 targetPlacement = GetTargetPlacement(parentTransform);
        Vector3 targetDir = GetTargetLaunchDir(targetPlacement);
        float targetPullbackAlpha = GetTargetPullback();
        this.accuracy = GetAccuracy();

        yield return new WaitForSeconds(2f);

        // Wander around a little before settling on the chosen spot.
        int numAdjustments = Random.Range(0, moveAdjustmentsMax);
        for (int i = 0; i < numAdjustments; i++) {
            Vector3 pos = targetPlacement;
            pos.x += Random.Range(-moveAdjustmentRange, moveAdjustmentRange);
            yield return StartCoroutine(MoveTo(parentTransform, pos));
            yield return new WaitForSeconds(0.5f);
        }

        yield return StartCoroutine(MoveTo(parentTransform, targetPlacement));
        yield return StartCoroutine(Pullback(parentTransform, targetDir, targetPullbackAlpha));

        // The pullback alpha also sets launch strength, e.g. 0.5 gives the midpoint between
        // LAUNCH_MAG_MIN and LAUNCH_MAG_MAX.
        float launchMag = Mathf.Lerp(ControlModeFire.LAUNCH_MAG_MIN, ControlModeFire.LAUNCH_MAG_MAX, targetPullbackAlpha);

        yield return new WaitForSeconds(0.5f);

        ForceComponent forceComp = parentTransform.gameObject.GetComponent<ForceComponent>();
        forceComp.ApplyForce(this.accuracy);

        // Launches from the placement spot, as a player's launch does, not the pulled-back position.
        DoLaunch(targetPlacement, targetDir, launchMag);
    }

    private IEnumerator MoveTo(Transform parentTransform, Vector3 targetPos) {
        Vector3 startPos = parentTransform.position;
        float moveTime = Random.Range(moveTimeMin, moveTimeMax);
        float time = 0f;
        // Eases from the start position over a random 0.75 to 1.25 seconds.
        while (time < moveTime) {
            float alpha = time / moveTime;
            parentTransform.position = Utility.easeInOutQuad(startPos, targetPos, alpha);
            yield return null;
            time += Time.deltaTime;
        }
    }

    private IEnumerator Pullback(Transform parentTransform, Vector3 launchDir, float pullbackAlpha) {
        float maxPull = ControlModeFire.MAX_PULL_DISTANCE;
        Vector3 startPos = parentTransform.position;
        // Pulls straight back against the launch direction, e.g. alpha 0.5 moves half of
        // MAX_PULL_DISTANCE.
        Vector3 pullFinalPos = startPos - launchDir * maxPull * pullbackAlpha;
        float pullbackTime = Random.Range(pullbackTimeMin, pullbackTimeMax);
        float time = 0f;
        while (time < pullbackTime) {
            float alpha = time / pullbackTime;
            parentTransform.position = Utility.easeOutQuad(startPos, pullFinalPos, alpha);

            // Keeps the boat facing a point 15 units along initDir from the start while it slides
            // back.
            Vector3 dirToPos = startPos + initDir * 15f - parentTransform.position;
            transform.parent.forward = dirToPos.normalized;

            yield return null;
            time += Time.deltaTime;
        }
    }

    private Vector3 GetTargetPlacement(Transform parentTransform) {
        Vector3 placement = parentTransform.position;
        // Random x offset within MaxPlacementDistance of the current spot; y and z are kept.
        placement.x += Random.Range(-LaunchControlsComponent.MaxPlacementDistance, LaunchControlsComponent.MaxPlacementDistance);
        return placement;
    }

    private Vector3 GetTargetLaunchDir(Vector3 targetPlacement) {
        TurnManager turnManager = TurnManager.instance;
        BoatManager boatManager = turnManager.boatManager;
        List<GameObject> opponentBoats = turnManager.IsPlayer1Turn ? boatManager.P2Boats : boatManager.P1Boats;

        Vector3 dir = initDir;
        // With opponents present there is a 10% chance of aiming at a random opponent boat;
        // otherwise initDir is kept.
        if (opponentBoats.Count > 0 && Random.Range(0f, 1f) < aimAtBoatChance) {
            GameObject targetBoat = opponentBoats[Random.Range(0, opponentBoats.Count)];
            dir = targetBoat.transform.position - targetPlacement;
            // Flattened so the aim stays horizontal.
            dir.y = 0f;
            dir.Normalize();
        }

        // Aim worse when already well ahead.
        int scoreDiff = turnManager.IsPlayer1Turn ? turnManager.scoreManager.P1ScoreDiff : turnManager.scoreManager.P2ScoreDiff;
        float spread = 0.1f;
        if (scoreDiff > 6) {
            spread = 0.25f;
        }

        // Jitters x, then renormalizes, e.g. (0,0,1) with +0.2 becomes about (0.196,0,0.981).
        dir.x += Random.Range(-spread, spread);
        return dir.normalized;
    }

    private float GetTargetPullback() {
        // Pullback strength between 0.5 and 0.95 of the maximum.
        return Random.Range(0.5f, 0.95f);
    }

    private float GetAccuracy() {
        TurnManager turnManager = TurnManager.instance;
        int scoreDiff = turnManager.IsPlayer1Turn ? turnManager.scoreManager.P1ScoreDiff : turnManager.scoreManager.P2ScoreDiff;
        // A lead above 7 shifts the range from 0–0.5 up to 0.25–0.75.
        if (scoreDiff > 7) {
            return Random.Range(0.25f, 0.75f);
        }
        return Random.Range(0f, 0.5f);
    }
}
