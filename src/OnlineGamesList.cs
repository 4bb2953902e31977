/*
 * Shows the user's online games as two button lists, active and finished, filled from the "games/"
 * request. Enabling starts a refresh one frame later. A refresh first settles the login state
 * (forced upgrade, logged in, session refresh or none), then requests the list, splits and sorts
 * it, and syncs the buttons. After a successful load, a polling coroutine refreshes again after
 * about ten seconds unless it is cancelled. isRefreshing blocks overlapping refreshes, and
 * hasLoadedListForCurrentUser, cleared on login changes, controls the loading dialog and
 * first-load hiding. UpdateActiveGame and MoveToFinishedGames patch the lists locally without a
 * request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OnlineGamesList : MonoBehaviour
{
	public GameObject activeGamePrefab;
	public GameObject completedGamePrefab;
	public UIDraggablePanel dragPanel;
	public UITable table;
	public GameObject labelCurrentGames;
	public GameObject labelFinishedGames;
	public UILabel labelEmptyGames;
	public UILabel labelConnectionError;
	
	private List<ButtonOnlineGame> activeGameButtons = new List<ButtonOnlineGame>();
	private List<ButtonOnlineGame> completedGameButtons = new List<ButtonOnlineGame>();
	private List<ServerGameInstance> activeGames = new List<ServerGameInstance>();
	private List<ServerGameInstance> completedGames = new List<ServerGameInstance>();
	
	/// <summary>
	/// Polling waits up to AUTO_REFRESH_TIME seconds, checking every AUTO_REFRESH_INTERVAL, so at
	/// most 20 half-second checks.
	/// </summary>
	private const float AUTO_REFRESH_TIME = 10;
	private const float AUTO_REFRESH_INTERVAL = 0.5f;
	/// <summary>
	/// instantAutoRefresh ends the polling wait early and still refreshes; cancelAutoRefresh ends
	/// it without refreshing.
	/// </summary>
	private bool instantAutoRefresh = false;
	private bool cancelAutoRefresh = false;
	private bool refreshUserAvatars = false;
	private bool isRefreshing = false;
	private bool hasLoadedListForCurrentUser = false;
	/// <summary>
	/// Starts true so the first non-empty layout also resets the drag position.
	/// </summary>
	private bool wasEmpty = true;
	
	private void Awake()
	{
		// A sorted NGUI table orders rows by child name, so the "2_" active buttons come before
		// the "4_" finished buttons.
		GetComponent<UITable>().sorted = true;
		Server.onLoginStatusChange += OnLoginStatusChanged;
	}
	
	private void OnDestroy()
	{
		Server.onLoginStatusChange -= OnLoginStatusChanged;
	}
	
	void OnLoginStatusChanged ()
	{
		// Makes the next load behave as a first load: children are hidden and the loading dialog
		// is shown.
		hasLoadedListForCurrentUser = false;
	}
	
	private void OnEnable()
	{
		StartCoroutine(DelayEnabled());		
		
		// When the panel's widgets are not static, the table is laid out now and the panel is
		// marked static again a frame later.
		if (dragPanel != null && dragPanel.panel != null && !dragPanel.panel.widgetsAreStatic)
		{
			RepositionTable();
			StartCoroutine(ResetPanelStatic());
		}
    }
		
	private void RepositionTable()
	{
		table.Reposition();
		
		if (dragPanel.panel != null)
		{
			Vector4 clip = dragPanel.panel.clipRange;
			
			// Only the horizontal clip offset is zeroed; the vertical offset and clip size are
			// kept.
			clip.x = 0;
			
			dragPanel.panel.clipRange = clip;
		}
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !Dialog.AnyDialogActive && MainMenu.IsVisible)
		{
			Application.Quit();
		}
	}
	
	private void OnApplicationPause(bool paused)
	{
		// On resume, ends the current polling wait so the next refresh starts within half a
		// second.
		if (!paused && enabled)
		{
			instantAutoRefresh = true;
			refreshUserAvatars = true;
		}
	}

    IEnumerator DelayEnabled() 
	{
    	yield return null; // wait a frame
			
		// hack to figure out if first load
		if (!hasLoadedListForCurrentUser)
		{
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive(false);
			}
		}
		
		// Cleared so a refresh interrupted by an earlier disable does not block this one.
		isRefreshing = false;
		RefreshGamesList();
    }
	
	public void RefreshGamesList(bool isAutoRefresh = false)
	{
		if (!enabled || isRefreshing)
			return; // can happen when going in and out of the game in transition
		
		if (GameInstanceLoader.IsLoadingGame || GameInstanceLoader.HasPendingGame || Game.GameVisible)
			return; // can happen when one device is in a game and another tries to show the match list
		
		// Polling refreshes skip the avatar refresh; explicit refreshes request it.
		refreshUserAvatars = !isAutoRefresh;
		
		// Any running polling loop exits at its next check without refreshing. A new loop starts
		// only after this request succeeds.
		cancelAutoRefresh = true;
		StartCoroutine(InternalRefreshGamesList());
	}
	
	IEnumerator AutoRefreshGamesList()
	{
		instantAutoRefresh = false;
		cancelAutoRefresh = false;
		
		float timer = 0;
		while (!instantAutoRefresh && !cancelAutoRefresh && timer < AUTO_REFRESH_TIME)
		{
			yield return new WaitForSeconds(AUTO_REFRESH_INTERVAL);
			timer += AUTO_REFRESH_INTERVAL;
		}
		
		// Reached after 20 intervals, or earlier on resume; a cancel skips the refresh.
		if (!cancelAutoRefresh)
			RefreshGamesList(true);
	}

    IEnumerator InternalRefreshGamesList()
	{
		yield return null; // wait a frame
		
		// Stays true until a request callback or LayoutEmptyGames clears it.
		isRefreshing = true;
		
		// A forced upgrade takes precedence over login. Without a login or session, the list is
		// shown empty with the sign-in message.
		if (Server.ForceUserUpgrade)
		{
			Server.CheckNewVersionAvailable(); // this will send the user to the app store
			StartCoroutine(LayoutEmptyGames());
		}
		else if (Server.IsLoggedIn)
		{
            LoadGames();
		}
		else if (Server.HasSession)
		{
			Server.RefreshSession(OnLoginRequestComplete);
		}
		else
		{
            Server.CheckNewVersionAvailable(); // this will send the user to the app store
			StartCoroutine(LayoutEmptyGames());			
		}
	}
	
	void OnLoginRequestComplete (string text, int status, bool timeout)
	{
		if (status != Server.HTTP_OK)
		{
			isRefreshing = false;
			
			// A status of -1 shows the empty list with the connection-error label; any other
			// failure sends the user to the profile panel.
			if (status != -1)
			{
				MainMenu.TransitionToProfilePanel();
			}
			else
			{
				StartCoroutine(LayoutEmptyGames(true));
			}
		}
		else
		{
			LoadGames();
		}
	}

    void LoadGames()
	{
		// The dialog appears only on a first load and is closed when the list request completes,
		// whatever its status.
		if (!hasLoadedListForCurrentUser)
			StatusDialog.Show("Loading...");
		
        Server.Get("games/", OnGamesListRequestComplete);
	}
	
    void OnGamesListRequestComplete(string text, int status, bool timeout)
	{
		isRefreshing = false;
		
		if (!hasLoadedListForCurrentUser)
		{
			hasLoadedListForCurrentUser = true;
			StatusDialog.Close();
		}
		
		if (status != Server.HTTP_OK)
		{
			if (status != -1)
			{
				MessageBox.Create("Error!", text, MessageBox.MessageBoxStyle.Ok, MessageBoxCallback);
			}
			else
			{
				StartCoroutine(LayoutEmptyGames(true));
			}
		}
		else
		{
			// When the page is no longer active, the parsed list is dropped and polling does not
			// restart.
			if (!gameObject.activeInHierarchy)
				return; // user has gone to a different panel since request
			
			ServerGameInstance[] games = JsonHelper.ToObject<ServerGameInstance[]>(text);
			activeGames.Clear();
			completedGames.Clear();
			foreach (ServerGameInstance game in games)
			{
				// Hidden games are left out of both lists and out of numActiveOnlineGames, though
				// they are still passed to the avatar refresh.
				if (ShouldHideGame(game))
					continue;
				
				if (game.IsCompleteAndAcknowledged)
					completedGames.Add(game);
				else
					activeGames.Add(game);
			}
			
			Server.numActiveOnlineGames = activeGames.Count;
			
			activeGames.Sort(ServerGameInstance.SortByStatusThenDate);
			completedGames.Sort(ServerGameInstance.SortByStatusThenDate);

			LayoutGames(false);
			
			// Polling restarts only after a successful load, so a failed request stops it until
			// the next explicit refresh.
			StartCoroutine(AutoRefreshGamesList());
			
			if (refreshUserAvatars)
			{
				ServerUserCache.RefreshAvatars(games, OnAvatarRefreshComplete);
			}
		}
	}
	
	private void OnAvatarRefreshComplete()
	{
		foreach (ButtonOnlineGame button in activeGameButtons)
		{
			button.UpdateAvatar();
		}

		foreach (ButtonOnlineGame button in completedGameButtons)
		{
			button.UpdateAvatar();
		}
	}
	
	bool ShouldHideGame(ServerGameInstance game)
	{
		// don't show users a game they haven't taken a turn in yet
		if (!game.IsOwner && (game.numTurns < 1))
			return true;
		
		return false;
	}
	
	void MessageBoxCallback(int option)
	{
	}
	
	IEnumerator LayoutEmptyGames(bool connectionError = false)
	{
		// Cleared before the first yield so a refresh can start again right away.
		isRefreshing = false;
		
		yield return null;
		activeGames.Clear();
		completedGames.Clear();
		LayoutGames(connectionError);
		yield return null;
	}
	
	IEnumerator ResetPanelStatic()
	{
		yield return null;
		dragPanel.panel.widgetsAreStatic = true;
	}
	
	private void LayoutGames(bool connectionError = false)
	{
		// Static widgets would not follow the moved buttons. Static mode is restored a frame
		// later, but only while active, since a coroutine cannot run on an inactive object.
		dragPanel.panel.widgetsAreStatic = false;
		
		if (enabled && gameObject.activeInHierarchy)
			StartCoroutine(ResetPanelStatic()); 
		
		SyncButtonList(activeGameButtons, activeGames, activeGamePrefab, "2_");
		SyncButtonList(completedGameButtons, completedGames, completedGamePrefab, "4_");
		
		labelCurrentGames.SetActiveRecursively(true);
		labelFinishedGames.SetActiveRecursively(completedGames.Count > 0);
		labelConnectionError.gameObject.SetActiveRecursively(connectionError);
		
		// Empty-label precedence: connection error, then not logged in, then no active games.
		if (connectionError)
		{
			labelEmptyGames.gameObject.SetActiveRecursively(false);
		}
		else if (!Server.IsLoggedIn)
		{	
			labelEmptyGames.gameObject.SetActiveRecursively(true);
			labelEmptyGames.text = "Your list of active online games appears here.\n\nTo play games online, sign in by clicking on the PROFILE tab below.";
		}
		else if (activeGames.Count <= 0)
		{
			labelEmptyGames.gameObject.SetActiveRecursively(true);
			labelEmptyGames.text = "No active online games!\n\nTap NEW GAME to begin.";
		}
		else
		{
			labelEmptyGames.gameObject.SetActiveRecursively(false);
		}
		
		RepositionTable();
		
		// Empty only when both lists are empty. With 0 active and 2 finished games, dragging stays
		// enabled while the "No active online games" text shows.
		bool isEmpty = activeGames.Count <= 0 && !(completedGames.Count > 0);
		// The position resets while empty and again on the first layout after being empty.
		if (isEmpty || wasEmpty)
			dragPanel.ResetPosition();
		
		dragPanel.enabled = !isEmpty;
		wasEmpty = isEmpty;
	}
	
	private void SyncButtonList(List<ButtonOnlineGame> gameButtons, List<ServerGameInstance> games, GameObject prefab, string prefix)
	{
		// Extra buttons are removed from the end with DestroyImmediate, so they are gone before
		// RepositionTable runs in the same call.
		while (gameButtons.Count > games.Count)
		{
			ButtonOnlineGame button = gameButtons[gameButtons.Count-1];
			DestroyImmediate(button.gameObject);
			gameButtons.Remove(button);
		}
		
		for (int i = gameButtons.Count; i < games.Count; i ++)
		{
			// Example: prefix "2_" with i = 0 gives "2_001_" before the prefab name; three digits
			// keep name order equal to list order up to 999 buttons.
			string name = string.Format("{0}{1:000}_", prefix, i+1);
			GameObject newObj = CreateChildFromPrefab(prefab, name);
			gameButtons.Add(newObj.GetComponent<ButtonOnlineGame>());
		}
		
		// Buttons are matched by position, so after any resort button i shows games[i].
		for (int i = 0; i < games.Count; i ++)
		{
			gameButtons[i].UpdateFromGame(games[i]);
			gameButtons[i].gameObject.SetActive(true);
		}
	}
	
	public void MoveToFinishedGames(ServerGameInstance newGameInstance)
	{
		string id = newGameInstance._id;
		
		ServerGameInstance oldInstance = (activeGames.Count > 0 ? activeGames.FirstOrDefault(game => game._id == id) : null);
		if (oldInstance == null)
			return; // not in this list anymore
		
		// Computed before the removal, so it equals the active count after it.
		Server.numActiveOnlineGames = (activeGames.Count - 1);
		
		activeGames.Remove(oldInstance);
		// The finished game goes to the top of the finished list without a resort.
		completedGames.Insert(0, newGameInstance);

		LayoutGames(false);
	}
	
	public void UpdateActiveGame (ServerGameInstance newGameInstance)
	{
		string id = newGameInstance._id;
		int idx = (activeGames.Count > 0 ? activeGames.FindIndex(game => game._id == id) : -1);	
		
		if (idx < 0)
			activeGames.Add(newGameInstance);
		else
			activeGames[idx] = newGameInstance;
		
		Server.numActiveOnlineGames = activeGames.Count;
		
		activeGames.Sort(ServerGameInstance.SortByStatusThenDate);

		LayoutGames(false);
	}
	
	private GameObject CreateChildFromPrefab(GameObject prefab, string prefix)
	{
		GameObject newObj = Instantiate(prefab) as GameObject;

		// Assigning transform.parent keeps the world transform, which can change local scale, so
		// the prefab's scale is restored afterwards.
		Vector3 scale = newObj.transform.localScale;
		newObj.transform.parent = gameObject.transform;
		newObj.transform.localScale = scale;
		newObj.name = prefix + newObj.name;
		return newObj;
	}
}
