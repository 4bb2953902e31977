/*
 * Plays game music on the start-game notification and stops it on return to the main menu. It
 * subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class GameMusic : MonoBehaviour {
	public AudioClip gameMusic;
	public AudioClip tutorialMusic;
	
	void Awake() {
		NotificationCenter.AddListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
	}
	
	void OnDestroy() {
		NotificationCenter.RemoveListener(OnStartGame, NotificationType.OnStartGame);		
		NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);		
	}
	
	private void OnStartGame(Notification note) {
		if (!AudioSettings.MusicEnabled) {
			return;
		}
		
		// Game.IsTutorial selects the tutorial clip instead of the regular game clip.
		audio.clip = Game.IsTutorial ? tutorialMusic : gameMusic;
		audio.Play();
	}
	
	private void OnReturnMainMenu(Notification note) {
		audio.Stop();
	}
}
