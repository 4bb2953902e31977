/*
 * Runs a Unity main menu as a singleton whose static members all forward to the instance stored in
 * Awake, so they need Awake to have run first. Init sets up three manually triggered tweens,
 * activates only the listed children, and schedules the first move to DefaultPanel for after Game
 * finishes loading. Every panel change goes through InternalTransition, which holds the target
 * while the menu camera is inactive and replays it in OnActivated. DoTransition tweens panels in
 * and out, toggles the title, switches registered tabs and records CurrentPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenu : MonoBehaviour {

	public GameObject DefaultPanel;
	public GameObject ProfilePanel;
	public GameObject NewGamePanel;
	public FactionSelectPage FactionSelectPanel;
	public GameObject LoginEmailPanel;
	public GameObject LoginUsernamePanel;
	public GameObject ChangePasswordPanel;
	public GameObject TitleImage;
	public GameObject LoadingIcon;
	public GameObject StatusDialogParent;
	public GameObject MMCamera;
	public AudioClip Music;
	public AudioSource MusicSource;
	public AudioClip purchaseSound;

	public List<GameObject> initiallyEnabledObjects = new List<GameObject>();

	/// <summary>
	/// Static so a ShowLoading call made before any instance exists is remembered and applied by
	/// Init.
	/// </summary>
	private static bool showLoading = false;

	private UIButtonTween TweenIn;
	private UIButtonTween TweenOut;
	private UIButtonTween TweenTitle;

	private TweenColor OverlayTween;

	private GameObject CurrentPanel;

	/// <summary>
	/// Only the latest request survives; a second transition while hidden overwrites the first.
	/// </summary>
	private GameObject QueuedTransition;

	/// <summary>
	/// Starts false, so the first move to a panel without PanelDisableTitle flips it and plays the
	/// title tween.
	/// </summary>
	private bool TitleEnabled;
	/// <summary>
	/// Filled through RegisterTab; registering the same panel again replaces its tab.
	/// </summary>
	private Dictionary<GameObject, MainMenuTab> TabPanels = new Dictionary<GameObject, MainMenuTab>();

	public delegate void FactionSelectCallback(Game.GameSettings settings, bool canceled);

	private OnlineGamesList GamesList;

	private MainMenuTab ActiveTab;

	private static MainMenu instance = null;
	public static bool HasInstance{
		get{return instance != null;}
	}
	public static bool IsVisible {
		get { return instance != null && instance.MMCamera != null && instance.MMCamera.activeInHierarchy;}
	}

	/// <summary>
	/// Dereferences instance unchecked, like the other static accessors except HasInstance,
	/// IsVisible and ShowLoading.
	/// </summary>
	public static AudioClip PurchaseSound {
		get {
			return instance.purchaseSound;
		}
	}
	
	public static OnlineGamesList OnlineGamesList {
		get {
			return instance.GamesList;
		}
	}

	void Awake() {
		instance = this;
		Init();
	}

	void Init () {
		//name the root game object so the game peristent manager knows what to do
		gameObject.name = "MainMenu";
		// Includes inactive children; indexing the first element throws if DefaultPanel has no
		// OnlineGamesList.
		GamesList = DefaultPanel.GetComponentsInChildren<OnlineGamesList>(true)[0];

		TweenIn = gameObject.AddComponent<UIButtonTween>();
		TweenOut = gameObject.AddComponent<UIButtonTween>();
		TweenTitle = gameObject.AddComponent<UIButtonTween>();

		// The out tween plays in reverse and disables its target afterwards; its target is set per
		// transition in DoTransition.
		TweenOut.tweenTarget = null;
		TweenOut.playDirection = AnimationOrTween.Direction.Reverse;
		TweenOut.ifDisabledOnPlay = AnimationOrTween.EnableCondition.DoNothing;
		TweenOut.disableWhenFinished = AnimationOrTween.DisableCondition.DisableAfterReverse;
		TweenOut.trigger = AnimationOrTween.Trigger.Manual;

		TweenIn.tweenTarget = null;
		TweenIn.playDirection = AnimationOrTween.Direction.Forward;
		TweenIn.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
		TweenIn.disableWhenFinished = AnimationOrTween.DisableCondition.DoNotDisable;
		TweenIn.trigger = AnimationOrTween.Trigger.Manual;

		TweenTitle.tweenTarget = TitleImage;
		TweenTitle.playDirection = AnimationOrTween.Direction.Reverse;
		TweenTitle.ifDisabledOnPlay = AnimationOrTween.EnableCondition.EnableThenPlay;
		TweenTitle.disableWhenFinished = AnimationOrTween.DisableCondition.DoNotDisable;
		TweenTitle.trigger = AnimationOrTween.Trigger.Manual;

		gameObject.SetActive( true );

		// Added so the loop below keeps the music object active.
		initiallyEnabledObjects.Add(MusicSource.gameObject);

		// Only direct children are visited; deeper objects follow their parent's state.
		foreach (Transform child in transform){
			if (initiallyEnabledObjects.Contains(child.gameObject)){
				child.gameObject.SetActiveRecursively(true);
			}
			else{
				child.gameObject.SetActiveRecursively(false);
			}
		}

		if (DefaultPanel) {

			LoadingIcon.SetActiveRecursively(false);

			// Deferred so the first panel only appears once Game.IsLoading is false.
			StartCoroutine(DelayedTransition(DefaultPanel));
		}

		if (showLoading) {ShowLoading(true);}

		// While loading, music and preloading are skipped here; PreLoad lets them be started
		// later.
		if (!Game.IsLoading) {
			EnableMusic();
			StartCoroutine(PreLoadChildren());
		}
	}

	public static Coroutine PreLoad() {
		return instance.StartCoroutine(instance.PreLoadChildren());
	}

	IEnumerator PreLoadChildren(){

		// Waits one frame before collecting components.
		yield return null;

		PreloadMonoBehaviour[] mainPreloadList = transform.parent.gameObject.GetComponentsInChildren<PreloadMonoBehaviour>( true );
		PreloadMonoBehaviour[] statusPreloadList = StatusDialogParent.GetComponentsInChildren<PreloadMonoBehaviour>(true);

		List<PreloadMonoBehaviour> preloadList = new List<PreloadMonoBehaviour>(mainPreloadList);
		preloadList.AddRange(statusPreloadList);

		// Calls one OnPreLoad per frame to spread the cost over frames.
		foreach (PreloadMonoBehaviour item in preloadList) {
			item.OnPreLoad();
			yield return null;
		}
	}

	IEnumerator DelayedTransition(GameObject to) {

		// A zero-second wait resumes on a later frame, so this polls the loading flag about once
		// per frame.
		while (Game.IsLoading) {yield return new WaitForSeconds(0);}

		yield return new WaitForSeconds(0);

		InternalTransition(to);

		yield return null;
	}
	
	public static void Show() {
		instance.InternalShow(true);
	}

	public static void Hide() {
		instance.InternalShow(false);
	}

	public static void ShowLoading(bool show) {
		showLoading = show;
		if (!HasInstance) {return;}
		instance.LoadingIcon.SetActiveRecursively(show);
	}

	void InternalShow(bool show) {

		MMCamera.SetActive( show );

		NGUITools.ClearCachedListener();

		if (show){
			OnActivated();
		}
		else{
			OnDeactivated();
		}
	}

	void OnActivated(){

		if (QueuedTransition != null) {
			InternalTransition(QueuedTransition);
			QueuedTransition = null;
		}

		// The games list is refreshed only when it is the panel being shown.
		if (GamesList != null && CurrentPanel == DefaultPanel) {
			GamesList.RefreshGamesList(false);
		}

		Server.CheckNewVersionAvailable();

		EnableMusic();
	}

	void OnDeactivated(){
		DisableMusic();
	}

	public static void Transition(GameObject to) {
		instance.InternalTransition(to);
	}

	public static void TransitionToGamesList() {
		instance.InternalTransition(instance.DefaultPanel);
	}

	public static void TransitionToProfilePanel() {
		instance.InternalTransition(instance.ProfilePanel);
	}

	public static void TransitionToNewGamePanel() {
		instance.InternalTransition(instance.NewGamePanel);
	}

	public static void TransitionToChangePasswordPanel() {
		instance.InternalTransition(instance.ChangePasswordPanel);
	}

	public static void TransitionToLoginEmail() {
		instance.InternalTransition(instance.LoginEmailPanel);
	}

	public static void TransitionToLoginUsername() {
		instance.InternalTransition(instance.LoginUsernamePanel);
	}

	public static void TransitionToFactionSelect(Game.GameType gameType, string player1, string player2, FactionSelectCallback callback, ServerGameInstance gameInstance = null) {
		instance.InternalTransitionToFactionSelect(gameType, player1, player2, callback, gameInstance);
	}

	void InternalTransition(GameObject to) {

		// Skips a repeat of the current panel and a null or destroyed target.
		if (CurrentPanel == to || !to ) {return;}

		if (!MMCamera.activeInHierarchy) {
			//wait until we are active to transition
			QueuedTransition = to;
			return;
		}

		DoTransition(CurrentPanel, to);
	}

	void DoTransition(GameObject from, GameObject to) {

		TweenIn.tweenTarget = to;
		TweenIn.Play(true);

		// Broadcasts reach components on the panel and all its children; panels with no handler
		// are fine.
		to.BroadcastMessage("OnShowPanel",SendMessageOptions.DontRequireReceiver);

		if (from){
			from.BroadcastMessage("OnHidePanel",SendMessageOptions.DontRequireReceiver);

			TweenOut.tweenTarget = from;
			TweenOut.Play(true);
		}

		// A PanelDisableTitle component on the target hides the title. Example: going from such a
		// panel to a plain one sets TitleEnabled true and calls Play(false).
		bool titleEnabled = to.GetComponent<PanelDisableTitle>() == null;
		if (titleEnabled != TitleEnabled) {
			TitleEnabled = titleEnabled;
			TweenTitle.Play(!titleEnabled);
		}

		// Only registered panels change the active tab; moving to an unregistered panel leaves the
		// previous tab enabled.
		if (TabPanels.ContainsKey(to)) {
			if (ActiveTab) {
				ActiveTab.DisableTab();
			}
			ActiveTab = TabPanels[to];
			ActiveTab.EnableTab();
		}

		CurrentPanel = to;

	}

	void InternalTransitionToFactionSelect(Game.GameType gameType, string player1, string player2, FactionSelectCallback callback, ServerGameInstance gameInstance = null) {

		// Transitions to the parent of the faction page, then lays it out at once, even when the
		// transition was only queued.
		InternalTransition(FactionSelectPanel.transform.parent.gameObject);

		FactionSelectPanel.LayoutForSelect(gameType, player1, player2, callback, gameInstance);

	}

	/// <summary>
	/// Walks up the hierarchy from go until an object with a UIPanel is found.
	/// </summary>
	GameObject FindParentPanel(GameObject go) {
		GameObject parent = go;
		while (parent != null && parent.GetComponent<UIPanel>() == null) {
			parent = parent.transform.parent.gameObject;
		}
		return parent;
	}

	public void OnBackClickedExternal() {

		// While the game is visible the back button does nothing; otherwise the Android side is
		// asked to prompt for exit.
		if (Game.GameVisible){
			//ignore
		}
		else{
			AndroidInterface.Call("PromptExit");
		}

	}

	public static void RegisterTab(GameObject panel, MainMenuTab tab) {
		instance.InternalRegisterTab(panel, tab);
	}

	public void InternalRegisterTab(GameObject panel, MainMenuTab tab) {
		TabPanels[panel] = tab;
	}

	/// <summary>
	/// SendMessage targets only the menu root object, not its children.
	/// </summary>
	public static void SendCustomMessage(string message) {
		instance.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
	}

	public static void EnableMusic() {
		// The clip is assigned only when empty, and Play is skipped while already playing, so
		// repeat calls are harmless.
		if (!AudioSettings.MusicEnabled) {return;}
		//start music
		if (instance.MusicSource.clip == null) {
			instance.MusicSource.clip = instance.Music;
		}
		if (!instance.MusicSource.isPlaying){
			instance.MusicSource.Play();
		}
	}

	/// <summary>
	/// Pausing keeps the playback position, so EnableMusic resumes from the same point.
	/// </summary>
	public static void DisableMusic() {
		//stop music
		instance.MusicSource.Pause();
	}
}
