/*
 * Plays one configured clip when TweenStarted runs and another when TweenFinished runs.
 */
using UnityEngine;

public class AudioTweenStartStop : MonoBehaviour {
	public AudioClip soundTweenStart;
	public AudioClip soundTweenStop;
	
	void TweenStarted() {
		Utility.PlaySound(soundTweenStart);
	}
	
	void TweenFinished() {
		Utility.PlaySound(soundTweenStop);
	}
}
