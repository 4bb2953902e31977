/*
 * Runs the in-game tutorial. When a game starts in tutorial mode, it pauses the game, shows the
 * tutorial panel and moves the camera into an intro pose. It then steps through the move, launch
 * and powerup lessons as notifications arrive. Each lesson is a coroutine that shows banner text,
 * toggles Game.Paused and posts notifications so other code knows when a lesson starts or ends.
 * The lesson listeners exist only while a tutorial runs; returning to the main menu removes them
 * and stops all coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour {

	public UIPanel mainUIPanel;
	public UIPanel tutorialPanel;
	public UISprite logo;
	public UITweener logoTween;
	public GameObject startButton;
	public GameObject yesNoButtons;

	private bool registeredForNotifications = false;
	/// <summary>
	/// Makes sure the launch lesson starts only once, even if the move-complete notification is
	/// posted again.
	/// </summary>
	private bool moveTutorialCompleted = false;
	/// <summary>
	/// Reset by SetupForTutorial; every spawn after the first shows a retry banner, and the count
	/// at launch completion is reported as num_tries.
	/// </summary>
	private int numBoatsSpawned = 0;

	// used for intro animation
	private Transform cameraTransform;
	/// <summary>
	/// Set by SetupIntroCamera and null before that, which is why OnReturnMainMenu checks it.
	/// </summary>
	private FollowCamera followCamera;
	/// <summary>
	/// The pose FollowCamera would use; the intro flight ends here.
	/// </summary>
	private Vector3 initialCamPos;
	private Quaternion initialCamRot;

	void Awake () 
	{
		// These two listeners stay for the whole life of the object, while the lesson listeners
		// are added for each tutorial run.
		NotificationCenter.AddListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.AddListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);

		Disable();
	}

	void OnDestroy () 
	{
		NotificationCenter.RemoveListener(OnStartGame, NotificationType.OnStartGame);
		NotificationCenter.RemoveListener(OnReturnMainMenu, NotificationType.OnReturnMainMenu);
	}

	private void RegisterForNotifications ()
	{
		// The flag stops each lesson handler from being added twice if OnStartGame is posted again
		// before a return to the main menu; a second add would make every handler run twice.
		if (registeredForNotifications) return;
		registeredForNotifications = true;

		NotificationCenter.AddListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
		NotificationCenter.AddListener(OnPowerupBecameAvailable, NotificationType.OnPowerupBecameAvailable);
		NotificationCenter.AddListener(OnPowerupActivated, NotificationType.OnPowerupActivated);

		NotificationCenter.AddListener(OnTutorialMoveComplete, NotificationType.OnTutorialMoveComplete);
		NotificationCenter.AddListener(OnTutorialLaunchComplete, NotificationType.OnTutorialLaunchComplete);
	}

	private void UnregisterForNotifications ()
	{
		// Mirrors RegisterForNotifications, so nothing is removed when nothing was added.
		if (!registeredForNotifications) return;
		registeredForNotifications = false;

		NotificationCenter.RemoveListener(OnBoatSpawn, NotificationType.OnBoatSpawn);
		NotificationCenter.RemoveListener(OnPowerupBecameAvailable, NotificationType.OnPowerupBecameAvailable);
		NotificationCenter.RemoveListener(OnPowerupActivated, NotificationType.OnPowerupActivated);

		NotificationCenter.RemoveListener(OnTutorialMoveComplete, NotificationType.OnTutorialMoveComplete);
		NotificationCenter.RemoveListener(OnTutorialLaunchComplete, NotificationType.OnTutorialLaunchComplete);
	}

	void OnStartGame (Notification notify)
	{
		if (Game.IsTutorial)
		{
			RegisterForNotifications();
			SetupForTutorial();
		}
	}

	void Disable ()
	{
		// disactivate all ui
		tutorialPanel.enabled = false;
		startButton.SetActiveRecursively(false);
		yesNoButtons.SetActiveRecursively(false);
	}

	void OnReturnMainMenu (Notification notify)
	{
		// Steps still waiting would show banners and change the pause over the menu.
		StopAllCoroutines();
		mainUIPanel.enabled = true;
		// Unpauses in case the player left while a lesson had the game paused.
		Game.Paused = false;
		if (followCamera != null) followCamera.enabled = true;

		Disable();

		UnregisterForNotifications();
	}

	void OnBoatSpawn (Notification notify)
	{
		numBoatsSpawned++;
		// The first spawn is the expected attempt; each later spawn shows a two-second "Try
		// Again!" banner.
		if (numBoatsSpawned > 1)
		{
			TutorialStatusBanner.Show("Try Again!", 2.0f, 0);
		}
	}

	void OnTutorialMoveComplete (Notification note)
	{
		if (!moveTutorialCompleted)
		{
			moveTutorialCompleted = true;
			StartCoroutine(ShowLaunchTutorial());
		}
	}

	void OnTutorialLaunchComplete (Notification note)
	{
		TutorialStatusBanner.FadeOut();
	}

	void OnPowerupBecameAvailable (Notification note)
	{
		// There is no guard here, so each post of this notification starts another lesson
		// coroutine.
		StartCoroutine(ShowPowerupTutorial());
	}

	void OnPowerupActivated (Notification note)
	{
		// Stops a power step still waiting to pause, so it cannot pause after this unpauses.
		StopAllCoroutines();
		StartCoroutine(ShowPowerupActivatedTutorial());
	}

	void SetupForTutorial ()
	{
		numBoatsSpawned = 0;
		// The game stays paused through the intro until the player answers yes or no.
		Game.Paused = true;
		moveTutorialCompleted = false;

		// activate ui
		tutorialPanel.enabled = true;
		logo.enabled = true;
		logo.color = Color.white;
		startButton.SetActiveRecursively(true);
		yesNoButtons.SetActiveRecursively(false);
		TutorialStatusBanner.Hide();

		// disable main menu ui
		mainUIPanel.enabled = false;

		StartCoroutine(SetupIntroCamera());
	}

	IEnumerator SetupIntroCamera ()
	{
		cameraTransform = Camera.main.transform;
		followCamera = cameraTransform.GetComponent<FollowCamera>();

		// wait until FollowCamera is done starting up.
		while (!followCamera.HasStarted)
		{
			// Polls once per frame until FollowCamera reports HasStarted, because the initial pose
			// and field of view are read from it next.
			yield return null;
		}

		// hold onto initial values and disable the script
		initialCamPos = followCamera.InitialTargetPosition;
		initialCamRot = followCamera.InitialTargetRotation;
		Camera.main.fieldOfView = followCamera.InitialFOV;
		// Disabled so it cannot move the camera during the intro pose and flight; PlayIntroCamera
		// enables it again.
		followCamera.enabled = false;

		// set to another position and rotation
		cameraTransform.position = new Vector3(20, 8, 9);
		// Fixed intro pose; PlayIntroCamera flies from here back to the stored initial pose.
		cameraTransform.rotation = Quaternion.Euler(2, 235, 0);
	}

	void OnClickStart ()
	{
		if (!Game.IsTutorial) return;

		StartCoroutine(PlayIntroCamera());
	}

	IEnumerator PlayIntroCamera ()
	{
		// hide start button and play UITweener logo animation
		startButton.SetActiveRecursively(false);
		logoTween.Play(true);

		// start camera transition to regular follow position/rotation
		Vector3 currentCamVel = Vector3.zero;
		float currentRotVel = 0.0f;

		// The loop runs until the camera is within a squared distance of 2 (about 1.41 units) of
		// the target and within 1 degree of the target rotation.
		float diff = Quaternion.Angle(cameraTransform.rotation, initialCamRot);
		while ((cameraTransform.position - initialCamPos).sqrMagnitude > 2.0f || diff > 1.0f)
		{
			yield return null;

			// smoothly transition to initial position/rotation from FollowCamera
			cameraTransform.position = Vector3.SmoothDamp(cameraTransform.position, initialCamPos, ref currentCamVel, 1.0f);

			diff = Quaternion.Angle(cameraTransform.rotation, initialCamRot);
			// The rotation step per frame is smoothed from 0.1 toward the remaining angle and
			// never drops below 0.01 degrees, so the rotation keeps moving until it crosses the
			// 1-degree threshold.
			float maxRot = Mathf.Max(0.01f, Mathf.SmoothDamp(0.1f, diff, ref currentRotVel, 1.5f));
			cameraTransform.rotation = Quaternion.RotateTowards(cameraTransform.rotation, initialCamRot, maxRot);
		}

		// set to exact initial position/rotation
		cameraTransform.position = initialCamPos;
		// Snapping away the small remainder lets FollowCamera resume from exactly its own pose.
		cameraTransform.rotation = initialCamRot;

		// return control to FollowCamera
		followCamera.enabled = true;

		// disable logo UISprite
		logo.enabled = false;

		TutorialStatusBanner.Show
		(
			"Welcome to the\nEdge of the World!\n\n" +
			"Would you like to learn how to play?", -1f, 400
		);

		// wait briefly before showing yes/no buttons
		yield return new WaitForSeconds(0.3f);
		yesNoButtons.SetActiveRecursively(true);
	}

	void OnClickYes ()
	{
		// Like the other click handlers, this does nothing outside tutorial mode.
		if (!Game.IsTutorial) return;
		yesNoButtons.SetActiveRecursively(false);
		StartCoroutine(ShowMoveTutorial());
		// Analytics records once per run whether the player accepted the tutorial.
		StartTutorialAnalytics(true);
	}

	void OnClickNo ()
	{
		if (!Game.IsTutorial) return;
		yesNoButtons.SetActiveRecursively(false);
		// Unpauses before leaving, because SetupForTutorial left the game paused.
		Game.Paused = false;
		QuitToMainMenu();
		StartTutorialAnalytics(false);
	}

	void StartTutorialAnalytics (bool clickedYes)
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		properties.Add("click_yes", clickedYes);
		AnalyticsHelper.PostEvent("tutorial_start", properties);
	}

	void QuitToMainMenu ()
	{
		// Used both by the No button and at the end of the final lesson.
		MainMenu.TransitionToProfilePanel();
		Game.HideGame(false);
	}

	IEnumerator ShowMoveTutorial ()
	{
		TutorialStatusBanner.FadeOut();

		// wait a little to let the fade out finish before updating the content
		yield return new WaitForSeconds(0.3f);

		// enable main menu UIPanel so that the game ui is visible
		mainUIPanel.enabled = true;

		// The game runs from here on so the player can move the ship.
		Game.Paused = false;

		Announcer.PlayTutorialStart();

		TutorialStatusBanner.Show
		(
			"Well then let's get you started with the basics.\n\n" +
			"Move your ship by dragging the green arrow left/right.",
			-1.0f, 300
		);

		// Tells listeners that the move lesson has begun; the OnTutorialMoveComplete notification
		// then starts the launch lesson.
		Notification notify = new Notification(NotificationType.OnTutorialMoveStart);
		NotificationCenter.PostNotification(notify);
	}

	IEnumerator ShowLaunchTutorial ()
	{
		TutorialStatusBanner.Show("Perfect!", 1.5f, 0);

		// The two-second wait lets the 1.5-second "Perfect!" banner end before the launch
		// instructions replace it.
		yield return new WaitForSeconds(2.0f);

		TutorialStatusBanner.Show
		(
			"To launch, pull the ship back and let go when the two moving circles meet.\n\n" +
			"The closer the circles are when you let go, the better the shot!",
			-1.0f, 400
		);

		Notification notify = new Notification(NotificationType.OnTutorialLaunchStart);
		NotificationCenter.PostNotification(notify);
	}

	IEnumerator ShowPowerupTutorial ()
	{
		// show number of tries it took to complete tutorial
		Dictionary<string, object> properties = new Dictionary<string, object>();
		// At this point numBoatsSpawned is the number of shots the launch lesson took.
		properties.Add("num_tries", numBoatsSpawned);
		properties.Add("score", TurnManager.instance.scoreManager.GetScoreForPlayer(true));
		AnalyticsHelper.PostEvent("tutorial_launch_finish", properties);

		// start powerup tutorial
		Notification notify = new Notification(NotificationType.OnTutorialPowerupStart);
		NotificationCenter.PostNotification(notify);

		TutorialStatusBanner.Show
		(
			"After stopping, your active power is available for a short time.\n\n" +
			"Press it to activate it!",
			-1.0f, 300
		);

		yield return new WaitForSeconds(0.5f);

		// Pauses half a second after the banner appears, so play stops while the player reads and
		// presses the power button.
		Game.Paused = true;
	}

	IEnumerator ShowPowerupActivatedTutorial ()
	{
		Notification notify = new Notification(NotificationType.OnTutorialPowerupComplete);
		NotificationCenter.PostNotification(notify);

		TutorialStatusBanner.FadeOut();

		// Unpauses the game that ShowPowerupTutorial paused.
		Game.Paused = false;
		yield return new WaitForSeconds(1);

		TutorialStatusBanner.Show
		(
			"Nice! Your ship is anchored in place!\n\n" +
			"The power will recharge once the round is over.",
			-1.0f, 350
		);

		// From here on, each banner waits on WaitForNextButton before the next text is shown, and
		// the last one before leaving to the menu.
		yield return TutorialStatusBanner.WaitForNextButton();
		yield return new WaitForSeconds(0.5f);

		TutorialStatusBanner.Show
		(
			"Both your score and your opponent's score are displayed at the top.\n\n" +
			"You get 4 tries per round and games are played to 21 points.",
			-1.0f, 0
		);
		
		yield return TutorialStatusBanner.WaitForNextButton();
		yield return new WaitForSeconds(0.5f);

		TutorialStatusBanner.Show
		(
			"That's it!\n\n" +
			"Join your friends online for some ship on ship action.",
			-1.0f, 0
		);

		yield return TutorialStatusBanner.WaitForNextButton();

		// wait for button then go to main menu!
		QuitToMainMenu();
	}
}
