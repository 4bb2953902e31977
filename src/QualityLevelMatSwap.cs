/*
 * Switches a renderer between its starting shared material and a replacement, depending on whether
 * the current quality reaches minQuality. It re-evaluates at Start and on every quality change.
 */
using UnityEngine;

public class QualityLevelMatSwap : MonoBehaviour {
	public Renderer targetRenderer;
    public Material replacementMat;
    public PerformanceSettings.QualityLevel minQuality;
    public bool invert = false;

    private Material originalMat;

    private void Awake() {
        // Captured before any swap so it can be restored when quality falls below the threshold.
        originalMat = targetRenderer.sharedMaterial;
        PerformanceSettings.onQualityUpdated += OnQualityUpdated;
    }

    private void OnDestroy() {
        PerformanceSettings.onQualityUpdated -= OnQualityUpdated;
    }

    private void Start() {
        OnQualityUpdated();
    }

    private void OnQualityUpdated() {
        bool currentQualityIsHigh = PerformanceSettings.Quality >= minQuality;
        if (invert) {
            currentQualityIsHigh = !currentQualityIsHigh;
        }

        // For example, with minQuality Medium, Medium and High use replacementMat; invert gives it
        // to Low instead.
        targetRenderer.material = currentQualityIsHigh ? replacementMat : originalMat;
    }
}
