using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks a boat's score as the highest value among the scoring volumes it touches, plus a bonus,
/// and posts a notification whenever the change since the last finished turn moves.
/// </summary>
public class ScoreComponent : MonoBehaviour {
    void Start() {
        thisCollider = collider;
        fallComp = gameObject.GetComponent<FallDetect>();
    }

    void Update() {
        hasBeenUpdated = true;
        
        // Determine how many points the ship is in, takings the highest amount.
        if (collider.enabled) {
            // Recomputed from zero each frame, so leaving every volume drops the score to 0 rather
            // than keeping the old value.
            score = 0;
            foreach (ScoreVolume vol in touchingVolumes) {
                if (IsScoredBy(vol)) {
                    score = Mathf.Max(vol.scoreValue, score);
                }
            }
        }
        
        // If the server has a higher score, take that.  This handles cases when
        // the ship is moving or rotating.
        if (serverScore > score && IsTouchingVolumeWithScore(serverScore)) {
            // The server value is taken only while the boat still touches a volume worth exactly
            // that much, so a stale server score cannot outlive the boat leaving that zone.
            score = serverScore;
        }
        
        
        // Update delta and post a notification if the score has changed.
        int newDelta = DeltaScore;
        // Notifies only on a change of the delta, not of the raw score, so a boat that stays put
        // posts nothing frame after frame.
        if (newDelta != lastDeltaScore) {
            Notification notify = new Notification(NotificationType.OnBoatScoreChanged, this);
            NotificationCenter.PostNotification(notify);
        }
        lastDeltaScore = newDelta;
    }

    void FixedUpdate() {
        // Keeps the body awake, because trigger enter and exit events stop once the body sleeps
        // and the touching list would go stale.
        rigidbody.WakeUp();
    }

    void OnEnable() {
        NotificationCenter.AddListener(OnPostTurnFinished, NotificationType.OnPostTurnFinished);
    }

    void OnDisable() {
        NotificationCenter.RemoveListener(OnPostTurnFinished, NotificationType.OnPostTurnFinished);
        // Clearing state on disable means a re-enabled boat starts from zero and must be synced
        // again before its server score counts.
        Reset();
    }

    private void Reset() {
        score = 0;
        serverScore = 0;
        lastTurnScore = 0;
        lastDeltaScore = 0;
        bonusScore = 0;
        touchingVolumes.Clear();
        hasBeenUpdated = false;
        serverScoreSet = false;
    }

    public void OnPostTurnFinished(Notification notify) {
        // The score at turn end becomes the baseline, so the next delta counts from here.
        lastTurnScore = Score;
        lastDeltaScore = 0;
    }

    /// <summary>
    /// Only the far z face is tested: a boat whose max z is below the volume's max z scores it,
    /// whatever its x or y overlap beyond the trigger contact.
    /// </summary>
    private bool IsScoredBy(ScoreVolume vol) {
        // The scoring volumes are axis-aligned boxes.  For scoring, we treat
        // all boat positions the same, using the bounds of the boat's collider.
        // We check whether the far face of the boat ship is within the box.
        if (thisCollider.bounds.max.z < vol.collider.bounds.max.z) {
                return true;
        }
        return false;
    }

    private bool IsTouchingVolumeWithScore(int score) {
        return touchingVolumes.Find(vol => vol.scoreValue == score) != null;
    }

    void OnTriggerEnter(Collider other) {
        ScoreVolume vol = other.gameObject.GetComponent<ScoreVolume>();
        // Guarded against duplicates so one Remove on exit fully clears the volume.
        if (vol != null && !touchingVolumes.Contains(vol)) {
            touchingVolumes.Add(vol);
        }
    }
    
    void OnTriggerExit(Collider other) {
        ScoreVolume vol = other.gameObject.GetComponent<ScoreVolume>();
        if (vol != null) {
            touchingVolumes.Remove(vol);
        }
    }

    /// <summary>
    /// Reading before the first Update forces one so callers never see the unset zero; a boat that
    /// has fallen always scores 0, bonus included.
    /// </summary>
    public int Score {
        get {
            if (!hasBeenUpdated) {
                Update();
            }
            
            if (fallComp != null && fallComp.HasTriggeredFall) {
                return 0;
            }
            
            return score + bonusScore;
        }
    }
    
    public int BonusScore  {
        get {
            return bonusScore;
        }
        set {
            // The server total already includes the bonus, so a change of it is taken off here to
            // keep serverScore comparable with the volume-only score.
            if (serverScoreSet) {
                serverScore -= value - bonusScore;
            }
            bonusScore = value;
        }
    }

    public int DeltaScore {
        get {
            // An inactive object that never updated cannot compute a delta, so the value stored by
            // CacheDelta is returned instead.
            if (!gameObject.activeInHierarchy && !hasBeenUpdated) {
                return cachedDelta;
            }
            return Score - lastTurnScore;
        }
    }

    public void CacheDelta() {
        cachedDelta = Score - lastTurnScore;
    }

    public void SyncToServerData(int remoteScore) {
        // The remote score includes the bonus; storing the base part keeps Score = score + bonus
        // consistent, e.g. remote 5 with bonus 2 stores 3 and a baseline of 5.
        remoteScore -= bonusScore;
        score = remoteScore;
        serverScore = remoteScore;
        lastTurnScore = remoteScore + bonusScore;
        lastDeltaScore = 0;
        serverScoreSet = true;
    }

    private int score;
    private int serverScore;
    private int lastTurnScore;
    private int lastDeltaScore;
    private Collider thisCollider;
    FallDetect fallComp;
    private bool hasBeenUpdated = false;
    private int bonusScore = 0;
    private int cachedDelta = 0;
    private bool serverScoreSet = false;
    private List<ScoreVolume> touchingVolumes = new List<ScoreVolume>();
}
