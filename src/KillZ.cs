/*
 * Once a spawn or placement notification names this object, polls its height every half second.
 * When it drops below KillZThreshold, it hands the object to the boat manager for cleanup. Each
 * matching notification starts its own polling coroutine, and each coroutine stops after it
 * requests cleanup.
 */
using System.Collections;
using UnityEngine;

public class KillZ : MonoBehaviour
{
    public float KillZThreshold = -200f;

    void OnEnable()
    {
        NotificationCenter.AddListener(OnBoatSpawnedOrPlaced, NotificationType.OnBoatSpawn);
        NotificationCenter.AddListener(OnBoatSpawnedOrPlaced, NotificationType.OnBoatPlaced);
    }

    void OnDisable()
    {
        NotificationCenter.RemoveListener(OnBoatSpawnedOrPlaced, NotificationType.OnBoatSpawn);
        NotificationCenter.RemoveListener(OnBoatSpawnedOrPlaced, NotificationType.OnBoatPlaced);
    }

	public void OnBoatSpawnedOrPlaced(Notification notify)
	{
		GameObject boatSpawned = (GameObject)notify.userInfo;
        if (gameObject == boatSpawned)
        {
           StartCoroutine(CheckKillZ());
        }
	}

    IEnumerator CheckKillZ()
    {
        Transform thisTransform = transform;
        bool killed = false;

        while (!killed)
        {
            // The wait comes first, so the earliest check is half a second after the notification.
            yield return new WaitForSeconds(0.5f);

            if (thisTransform.position.y < KillZThreshold)
            {
                TurnManager.instance.boatManager.MarkForCleanup(gameObject);
                killed = true;
            }
        }
    }
}
