/*
 * Turns the target objects on when the quality level is at least minQuality, or off when invert is
 * set. It checks at Start and again on each onQualityUpdated event.
 */
using UnityEngine;
using System.Collections.Generic;


public class EnableForQualityLevel : MonoBehaviour
{
	public PerformanceSettings.QualityLevel minQuality;
	public bool invert;
	public List<GameObject> targets = new List<GameObject>();


	void Awake()
	{
		PerformanceSettings.onQualityUpdated += OnQualityUpdated;
	}

	void OnDestroy()
	{
		PerformanceSettings.onQualityUpdated -= OnQualityUpdated;
	}

	void Start()
	{
		OnQualityUpdated();
	}

	void OnQualityUpdated()
	{
		bool enable = PerformanceSettings.Quality >= minQuality;

		if (invert)
		{
			enable = !enable;
		}

		foreach (GameObject target in targets)
		{
			target.SetActive(enable);
		}
	}
}
