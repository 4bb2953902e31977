using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// The game's client for its server. Requests go to GAME_SERVER_URL (default
/// http://127.0.0.1:8080/) plus the path, carry the session cookie, and answer through a
/// ServerResponse called on the main thread from a coroutine: status -1 when no connection could
/// be made, timeout true when the request timed out.
/// </summary>
public class Server : MonoBehaviour
{
	public const int HTTP_OK = 200;
	private const int HTTP_NO_CONNECTION = -1;
	private const float TIMEOUT_SECONDS = 20f;
	private const string PREFS_KEY_SESSION = "server_session";
	private const string PREFS_KEY_LAST_READ_NEWS = "news_last_read";
	private const string SESSION_COOKIE = "session";
	private static readonly string[] COIN_CHANGING_PATHS = { "games/random", "games/create", "/accept", "/decline", "/finish", "/acknowledge", "games/" };

	public delegate void ServerResponse(string text, int status, bool timeout);
	public delegate void SuccessDelegate();

	public static event SuccessDelegate onLoginStatusChange;
	public static event SuccessDelegate onGameDataReceived;
	public static event SuccessDelegate onNewsReceived;
	public static event SuccessDelegate onNewsRead;

	private static Server instance = null;
	public static Server Instance
	{
		get
		{
			// Made on first use, so requests always have an object to run their coroutines on.
			if (instance == null)
			{
				GameObject go = new GameObject("Server");
				instance = go.AddComponent<Server>();
			}
			return instance;
		}
	}

	private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS) };

	private static string BaseUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(url))
				url = "http://127.0.0.1:8080/";
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	#region Requests

	public static void Get(string path, ServerResponse callback) { Get(path, null, callback); }
	public static void Get(string path, string json, ServerResponse callback) { Send(HttpMethod.Get, path, json, callback); }
	public static void Post(string path, ServerResponse callback) { Post(path, null, callback); }
	public static void Post(string path, string json, ServerResponse callback) { Send(HttpMethod.Post, path, json, callback); }

	private static void Send(HttpMethod method, string path, string json, ServerResponse callback)
	{
		Instance.StartCoroutine(Instance.Request(method, path, json, callback));
	}

	/// <summary>
	/// Waits a frame, so the caller finishes what it was doing, then sends the request and calls
	/// back with its answer.
	/// </summary>
	private IEnumerator Request(HttpMethod method, string path, string json, ServerResponse callback)
	{
		HTTP.RequestState state = HTTP.RequestState.Waiting;
		yield return null;

		HttpRequestMessage request = new HttpRequestMessage(method, BaseUrl + path);
		if (json != null)
			request.Content = new StringContent(json, Encoding.UTF8, "application/json");
		if (HasSession)
			request.Headers.Add("Cookie", SESSION_COOKIE + "=" + SessionToken);

		string text = string.Empty;
		int status = HTTP_NO_CONNECTION;
		try
		{
			state = HTTP.RequestState.Reading;
			using (HttpResponseMessage response = client.Send(request))
			{
				status = (int)response.StatusCode;
				text = response.Content.ReadAsStringAsync().Result;
				StoreSessionCookie(response);
			}
			state = HTTP.RequestState.Done;
		}
		catch (TaskCanceledException)
		{
			state = HTTP.RequestState.Timeout;
			text = "The server did not answer in time.";
		}
		catch (HttpRequestException)
		{
			state = HTTP.RequestState.Done;
			text = "Could not connect to the server.";
		}

		if (callback != null)
			callback(text, status, state == HTTP.RequestState.Timeout);

		// The server changes the player's coins on these, and the games list shows what the other player's requests
		// changed (a declined invitation's refund): the shown balance follows the account.
		if (status == HTTP_OK && IsLoggedIn && Array.Exists(COIN_CHANGING_PATHS, p => path.EndsWith(p)))
			Get("users/me", delegate(string user, int userStatus, bool userTimeout)
			{
				if (userStatus == HTTP_OK)
					ParseUserData(user, false);
			});
	}

	#endregion

	#region Session and accounts

	private static string SessionToken
	{
		get { return PlayerPrefs.GetString(PREFS_KEY_SESSION, string.Empty); }
		set
		{
			PlayerPrefs.SetString(PREFS_KEY_SESSION, value);
			PlayerPrefs.Save();
		}
	}

	private static void StoreSessionCookie(HttpResponseMessage response)
	{
		System.Collections.Generic.IEnumerable<string> cookies;
		if (!response.Headers.TryGetValues("Set-Cookie", out cookies))
			return;
		foreach (string cookie in cookies)
		{
			string pair = cookie.Split(';')[0];
			if (pair.StartsWith(SESSION_COOKIE + "="))
				SessionToken = pair.Substring(SESSION_COOKIE.Length + 1);
		}
	}

	public static bool HasSession { get { return !string.IsNullOrEmpty(SessionToken); } }

	public static ServerUserInstance localUser { get; private set; }
	public static bool IsLoggedIn { get { return localUser != null; } }

	public static string LoginRequestEmail { get; private set; }
	private static string loginRequestUsername;
	private static string loginRequestSocialToken;
	public static bool HasLoginRequestSocialToken { get { return !string.IsNullOrEmpty(loginRequestSocialToken); } }

	public static void SetLoginParams(string email, string username, string socialToken)
	{
		LoginRequestEmail = email;
		loginRequestUsername = username;
		loginRequestSocialToken = socialToken;
	}

	public static void GetUserByEmail(string email, ServerResponse callback)
	{
		Get("users/email/" + Uri.EscapeDataString(email), callback);
	}

	public static void Register(string username, ServerResponse callback)
	{
		loginRequestUsername = username;
		string json = JsonHelper.createFromArray(new object[] { "email", LoginRequestEmail, "username", username });
		Post("users/register", json, LoginResponse(callback));
	}

	public static void Login(string password, ServerResponse callback)
	{
		string json = JsonHelper.createFromArray(new object[] { "email", LoginRequestEmail, "password", password });
		Post("users/login", json, LoginResponse(callback));
	}

	/// <summary>Asks the server for the stored session's user; a refused session is forgotten.</summary>
	public static void RefreshSession(ServerResponse callback)
	{
		Get("users/me", LoginResponse(callback));
	}

	private static ServerResponse LoginResponse(ServerResponse callback)
	{
		return delegate(string text, int status, bool timeout)
		{
			if (status == HTTP_OK)
				ParseUserData(text, true);
			else if (status == 401 && !IsLoggedIn)
				SessionToken = string.Empty;

			if (callback != null)
				callback(text, status, timeout);
		};
	}

	/// <summary>
	/// Takes the user from a server answer, and its coins, and shows them; a login (isLogin) also
	/// tells the listeners and registers for push notifications.
	/// </summary>
	public static void ParseUserData(string text, bool isLogin)
	{
		ServerUserInstance user = JsonHelper.ToObject<ServerUserInstance>(text);
		localUser = user;
		Currency.Count = user.currency;
		ProfileDisplay.OnUserDataUpdated();

		if (isLogin)
		{
			PushNotificationManager.RegisterForNotifications(user._id);
			if (onLoginStatusChange != null)
				onLoginStatusChange();
		}
	}

	public static void Logout(ServerResponse callback)
	{
		Post("users/logout", delegate(string text, int status, bool timeout)
		{
			// Signed out here whatever the server answers, so a lost connection cannot keep the
			// player signed in.
			SessionToken = string.Empty;
			localUser = null;
			numActiveOnlineGames = 0;
			Currency.RevertToLocalCount();
			ProfileDisplay.OnUserDataUpdated();
			NotificationCenter.PostNotification(new Notification(NotificationType.OnLoggedOut));
			if (onLoginStatusChange != null)
				onLoginStatusChange();

			if (callback != null)
				callback(text, status, timeout);
		});
	}

	public static void ForgotPassword(ServerResponse callback)
	{
		Post("users/forgotpassword", JsonHelper.createSimple("email", LoginRequestEmail), callback);
	}

	public static int numActiveOnlineGames = 0;

	#endregion

	#region Game data, news and version

	private static GlobalGameData globalGameData;
	/// <summary>The server's settings and prices; an empty, validated one until they arrive.</summary>
	public static GlobalGameData GlobalGameData
	{
		get
		{
			if (globalGameData == null)
			{
				globalGameData = new GlobalGameData();
				globalGameData.ValidateValues();
			}
			return globalGameData;
		}
	}

	public static bool PurchasingEnabled { get { return GlobalGameData.gameData.purchasingEnabled; } }

	private static void QueryGameData()
	{
		Get("gamedata", delegate(string text, int status, bool timeout)
		{
			if (status != HTTP_OK)
				return;
			GlobalGameData data = JsonHelper.ToObject<GlobalGameData>(text);
			data.ValidateValues();
			globalGameData = data;
			if (onGameDataReceived != null)
				onGameDataReceived();
		});
	}

	public static NewsEntry[] newsEntries { get; private set; }
	public static bool hasReceivedNews { get; private set; }

	public static void QueryNewsEntries()
	{
		Get("news", delegate(string text, int status, bool timeout)
		{
			if (status != HTTP_OK)
				return;
			newsEntries = JsonHelper.ToObject<NewsEntry[]>(text);
			hasReceivedNews = true;
			if (onNewsReceived != null)
				onNewsReceived();
		});
	}

	/// <summary>The newest news item's id, or -1 with none.</summary>
	public static int LastNewsItem
	{
		get
		{
			int last = -1;
			if (newsEntries != null)
				foreach (NewsEntry entry in newsEntries)
					last = Mathf.Max(last, entry.Id);
			return last;
		}
	}

	public static int LastReadNewsItem
	{
		get { return PlayerPrefs.GetInt(PREFS_KEY_LAST_READ_NEWS, -1); }
		private set
		{
			PlayerPrefs.SetInt(PREFS_KEY_LAST_READ_NEWS, value);
			PlayerPrefs.Save();
		}
	}

	public static void NewsRead()
	{
		LastReadNewsItem = LastNewsItem;
		if (onNewsRead != null)
			onNewsRead();
	}

	private static ServerVersionData versionData;
	public static bool ForceUserUpgrade { get; private set; }

	private static void QueryVersion()
	{
		Get("version", delegate(string text, int status, bool timeout)
		{
			if (status != HTTP_OK)
				return;
			versionData = JsonHelper.ToObject<ServerVersionData>(text);
			Instance.StartCoroutine(CheckNewVersionWhenDialogsLoaded());
		});
	}

	/// <summary>The answer can come before the dialogs level has loaded, and the message box needs it.</summary>
	private static IEnumerator CheckNewVersionWhenDialogsLoaded()
	{
		while (!Dialog.IsLoaded)
			yield return null;
		CheckNewVersionAvailable();
	}

	/// <summary>
	/// Tells of a newer server version once per version; a forced upgrade is told every time and
	/// sends the player to the store.
	/// </summary>
	public static void CheckNewVersionAvailable()
	{
		if (versionData == null || !(versionData.SemVersion > new SemanticVersion(BuildInfo.BuildVersion)))
			return;

		if (versionData.forceUpdate)
		{
			ForceUserUpgrade = true;
			MessageBox.Create("Update Required", "A new version of the game is available. Please update to keep playing online.",
				MessageBox.MessageBoxStyle.Ok, delegate(int option) { Application.OpenURL(RateAppHelper.UpgradeAppLink); });
		}
		else if (!versionData.HasShownUpgradeMessage)
		{
			versionData.HasShownUpgradeMessage = true;
			MessageBox.Create("Update Available", "A new version of the game is available. Would you like to update now?",
				MessageBox.MessageBoxStyle.YesNo, delegate(int option)
				{
					if (option == (int)MessageBox.MessageBoxOption.Yes)
						Application.OpenURL(RateAppHelper.UpgradeAppLink);
				});
		}
	}

	/// <summary>At boot: game data, news and version from the server, and a stored session refreshed.</summary>
	public static void OnPreLoad(bool firstRun)
	{
		QueryGameData();
		QueryNewsEntries();
		QueryVersion();
		if (HasSession && !IsLoggedIn)
			RefreshSession(null);
	}

	#endregion
}
