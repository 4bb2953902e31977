/*
 * Shows a floating number above a ship when a boat score notification arrives. The number object
 * comes from a pool and is picked by the size of the change. It plays a positive or negative
 * animation and sound, then fades and returns to the pool. A reset notification stops all fades
 * and returns every number still showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipDeltaScore : MonoBehaviour {
    public AnimationClip animPositive;
    public AnimationClip animNegative;
    
    public AudioClip soundPositive;
    public AudioClip soundNegative;

    public List<GameObject> positivePrefabs = new List<GameObject>();
    public List<GameObject> negativePrefabs = new List<GameObject>();
    public Vector3 numberScale = new Vector3(5,5,5);
    public Vector3 worldSpaceOffset = new Vector3(0,0,0);
    
    private List<GameObject> spawnedNumbers = new List<GameObject>();

    void Awake() {
        NotificationCenter.AddListener(OnBoatScoreChanged, NotificationType.OnBoatScoreChanged);
        NotificationCenter.AddListener(OnResetGameState, NotificationType.OnResetGameState);
    }
    
    void OnDestroy() {
        NotificationCenter.RemoveListener(OnBoatScoreChanged, NotificationType.OnBoatScoreChanged);
        NotificationCenter.RemoveListener(OnResetGameState, NotificationType.OnResetGameState);
    }
    
    void OnBoatScoreChanged(Notification notify) {
        ScoreComponent scoreComp = notify.userInfo as ScoreComponent;
        int delta = scoreComp.DeltaScore;
        // A zero change is still shown when the score is 0: a delta of 0 picks negativePrefabs[0]
        // along with the negative clip and sound.
        if (delta == 0 && scoreComp.Score > 0) return;
        
        GameObject prefab = GetPrefabForDelta(delta);
        GameObject number = ObjectPool.Fetch(prefab);
        number.transform.position = scoreComp.transform.position + worldSpaceOffset;
        spawnedNumbers.Add(number);
        
        number.transform.localScale = numberScale;
        
        AnimationClip clip = delta > 0 ? animPositive : animNegative;
        if (number.animation.GetClip("clip1") == null) {
            number.animation.AddClip(clip, "clip1");
        }
        number.animation.Rewind();
        number.animation.Play("clip1");
        
        // sound
        AudioClip sound = delta > 0 ? soundPositive : soundNegative;
        Utility.PlaySound(sound);
        
        StartCoroutine(FadeOutAndDestroy(number));
    }
    
    void OnResetGameState(Notification notify) {
        StopAllCoroutines();
        foreach (GameObject number in spawnedNumbers) {
            ObjectPool.Release(number);
        }
        spawnedNumbers.Clear();
    }
    
    /// <summary>
    /// Positive deltas map +1 to index 0, and negative deltas map -1 to index 1, which leaves
    /// negative index 0 for a zero change. Sizes beyond the list use its last entry, so +7 with
    /// five prefabs gives index 4.
    /// </summary>
    GameObject GetPrefabForDelta(int delta) {
        if (delta > 0) {
            int index = Mathf.Clamp(delta - 1, 0, positivePrefabs.Count - 1);
            return positivePrefabs[index];
        }
        else {
            int index = Mathf.Clamp(-delta, 0, negativePrefabs.Count - 1);
            return negativePrefabs[index];
        }
    }
    
    IEnumerator FadeOutAndDestroy(GameObject number) {
        // Renderer.material gives this renderer its own material copy, so fading one number leaves
        // the others opaque. Alpha is reset to 1 because a pooled object may come back faded.
        Material numMaterial = number.GetComponentInChildren<Renderer>().material;
        Color color = numMaterial.color;
        color.a = 1.0f;
        numMaterial.color = color;
        yield return new WaitForSeconds(1.5f);
        float fadeTime = 0.5f;
        float alpha = 0;
        // alpha here is fade progress running from 0 to 1 over fadeTime. The loop also ends if the
        // object was destroyed.
        while (number != null && alpha < 1.0f) {
            // interpolate sprite from alpha 1 to 0
            color.a = Utility.easeOutQuad(1,0,alpha);
            numMaterial.color = color;
            yield return null;
            alpha += Time.deltaTime/fadeTime;
        }
        
        if (number != null) {
            ObjectPool.Release(number);
            spawnedNumbers.Remove(number);
        }
    }
}
