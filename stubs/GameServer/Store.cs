// The game's server stand-in: users, sessions, games, turns, coins, store prices and news, kept in
// memory and changed only by the requests that the game sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	/// <summary>An answer other than 200: its status and a short message the game shows the player.</summary>
	public class ApiError : Exception
	{
		public readonly int Status;
		public ApiError(int status, string message) : base(message) { Status = status; }
	}

	/// <summary>The answer to one request: JSON with status 200, or an error status with plain text.</summary>
	public class ServerAnswer
	{
		public int Status = 200;
		public string Text = "{}";
		public bool IsJson = true;
		public string SetCookie;
	}

	/// <summary>Settings of one server run.</summary>
	public class GameServerOptions
	{
		public string Version = "1.0.0";
		public bool ForceUpdate;
		public int StartingCoins;
		public bool LogRequests;
		public TextWriter Log = Console.Out;
		public Dictionary<string, int> Consumables = Catalog.DefaultConsumables();
		public Dictionary<string, int> NonConsumables = Catalog.DefaultNonConsumables();
		/// <summary>The news entries, oldest first; entries added while the server runs are served from then on.</summary>
		public List<NewsItem> News = new List<NewsItem>();
	}

	/// <summary>One news entry; its id is its place in GameServerOptions.News, counted from 1.</summary>
	public class NewsItem
	{
		public string Title = string.Empty, Description = string.Empty, Align = string.Empty;
		public string Timestamp = Json.Time(DateTime.UtcNow);
		public int FontSize;
	}

	/// <summary>The configuration the server hands out: store prices, game limits and news.</summary>
	public static class Catalog
	{
		public const string CoinDoubler = "com.calvevan.eotw.coin_doubler";
		public const string ExtraGames = "com.calvevan.eotw.extra_games";
		public const int MaxActiveGamesDefault = 10;
		public const int MaxActiveGamesUpgrade = 30;

		// Consumables are keyed by the consumable's object name, non-consumables by prefix plus
		// serialized name (faction_, skin_, avatar_), as the game looks them up in GlobalGameData.
		// Every item of the game's data lists (src/Start/GameResources.cs) has a price here.
		public static Dictionary<string, int> DefaultConsumables()
		{
			return new Dictionary<string, int> {
				{ "anchor_silver", 25 }, { "queens_breath", 50 }, { "second_chance", 40 },
				{ "giant_hull", 30 }, { "spyglass", 20 }, { "blessed_waters", 35 },
			};
		}

		// Captains: the unknown one (an opponent not chosen yet) and the starter crew are free, the
		// others cost the same. Ships: a captain's first ship comes with it, its second costs.
		// Avatars: the first (the default picture) is free.
		public static Dictionary<string, int> DefaultNonConsumables()
		{
			return new Dictionary<string, int> {
				{ "faction_unknown", 0 }, { "skin_unknown", 0 },
				{ "faction_starter", 0 }, { "skin_starter_red", 0 }, { "skin_starter_blue", 0 },
				{ "faction_pirates", 1000 }, { "skin_pirates_black", 0 }, { "skin_pirates_crimson", 300 },
				{ "faction_navy", 1000 }, { "skin_navy_blue", 0 }, { "skin_navy_white", 300 },
				{ "faction_vikings", 1000 }, { "skin_vikings_longship", 0 }, { "skin_vikings_dragon", 300 },
				{ "faction_phantoms", 1000 }, { "skin_phantoms_grey", 0 }, { "skin_phantoms_green", 300 },
				{ "avatar_sailor", 0 }, { "avatar_captain", 100 }, { "avatar_pirate", 100 },
				{ "avatar_mermaid", 150 }, { "avatar_kraken", 200 },
			};
		}

		/// <summary>The news list, newest (highest id) first.</summary>
		public static JsonArray News(List<NewsItem> news)
		{
			JsonArray array = new JsonArray();
			for (int i = news.Count - 1; i >= 0; i--) {
				NewsItem n = news[i];
				array.Add(new JsonObject {
					["_id"] = (i + 1).ToString(), ["title"] = n.Title, ["description"] = n.Description,
					["timestamp"] = n.Timestamp, ["align"] = n.Align, ["fontSize"] = n.FontSize,
				});
			}
			return array;
		}

		/// <summary>News from a JSON array of {title, description, timestamp?, align?, fontSize?}, oldest first.</summary>
		public static List<NewsItem> ReadNews(string path)
		{
			List<NewsItem> news = new List<NewsItem>();
			foreach (JsonNode node in JsonNode.Parse(File.ReadAllText(path)).AsArray()) {
				JsonObject o = node.AsObject();
				NewsItem n = new NewsItem { Title = Json.Str(o, "title") ?? string.Empty, Description = Json.Str(o, "description") ?? string.Empty,
					Align = Json.Str(o, "align") ?? string.Empty, FontSize = Json.Int(o, "fontSize", 0) };
				n.Timestamp = Json.Str(o, "timestamp") ?? n.Timestamp;
				news.Add(n);
			}
			return news;
		}
	}

	/// <summary>A password reset asked for with users/forgotpassword (no mail is sent).</summary>
	public class ForgotPasswordRequest
	{
		public string Email;
		public string UserId;
		public DateTime Time;
	}

	class UserRecord
	{
		public string Id, Username, Email, Avatar = string.Empty;
		public byte[] PasswordSalt, PasswordHash;
		public int Currency, Version;
		public List<string> Purchases = new List<string>();
		public List<string> IapPurchases = new List<string>();
		public List<string> FinishedGames = new List<string>();
		public Dictionary<string, DateTime> FreePlays = new Dictionary<string, DateTime>();
		public bool HasCoinDoubler { get { return IapPurchases.Contains(Catalog.CoinDoubler); } }
	}

	class GameRecord
	{
		public string Id;
		public UserRecord User1, User2;
		public bool IsRandom, Accepted;
		public string Faction1, Faction2, Skin1, Skin2, Powerup1, Powerup2;
		public int Cost1, Cost2;
		public int Winner = -1, AcknowledgedFinished = -1;
		public int MatchBonusCoins, EarnedCoins1, EarnedCoins2, CompletionCoins1, CompletionCoins2;
		public bool CoinsDoubled1, CoinsDoubled2;
		public List<JsonNode> Turns = new List<JsonNode>();
		public DateTime Created, LastActivity;

		public int SeatOf(UserRecord u) { return u == User1 ? 0 : u == User2 ? 1 : -1; }
	}

	/// <summary>
	/// The server's state and its answer to each request. Handle is the single entry point; it is
	/// safe to call from several threads.
	/// </summary>
	public class Store
	{
		const int TurnsPerRound = 8;
		static readonly Regex EmailSyntax = new Regex(@"^[a-z0-9._%+-]+@[a-z0-9.-]+\.[a-z]{2,}$", RegexOptions.IgnoreCase);
		static readonly Regex NicknameSyntax = new Regex(@"^[A-Za-z0-9_-]{4,14}$");

		readonly GameServerOptions options;
		readonly Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
		readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		readonly List<GameRecord> games = new List<GameRecord>();
		readonly Dictionary<string, string[]> deviceTokens = new Dictionary<string, string[]>();
		public readonly List<ForgotPasswordRequest> ForgotPasswordRequests = new List<ForgotPasswordRequest>();
		public string BaseUrl = string.Empty;

		public Store(GameServerOptions options) { this.options = options ?? new GameServerOptions(); }

		public GameServerOptions Options { get { return options; } }

		public ServerAnswer Handle(string method, string[] path, JsonNode body, string session)
		{
			lock (this) {
				try {
					return Route(method, path, body, session);
				}
				catch (ApiError e) {
					return new ServerAnswer { Status = e.Status, Text = e.Message, IsJson = false };
				}
			}
		}

		ServerAnswer Route(string method, string[] path, JsonNode body, string session)
		{
			string arg;
			string route = method + " " + RouteKey(path, out arg);
			JsonObject obj = body as JsonObject ?? new JsonObject();
			switch (route) {
				case "POST ": return Ok(DeviceToken(obj, session));
				case "GET users/email/*": return Ok(UserJson(FindByEmail(arg) ?? throw new ApiError(404, "A user with that email was not found.")));
				case "GET users/username/*": return Ok(UserJson(FindByName(arg) ?? throw new ApiError(404, "A user with that nickname was not found.")));
				case "POST users/register": return Register(obj);
				case "POST users/login": return Login(obj);
				case "GET users/me": return Ok(UserJson(Me(session)));
				case "POST users/logout":
					if (session != null) sessions.Remove(session);
					return new ServerAnswer { SetCookie = "session=; Path=/; Max-Age=0" };
				case "POST users/password": return Ok(SetPassword(Me(session), obj));
				case "POST users/forgotpassword": return Ok(ForgotPassword(obj, session));
				case "POST users/purchases": return Ok(Purchase(Me(session), obj));
				case "POST users/syncofflinepurchases": return Ok(SyncPurchases(Me(session), obj));
				case "POST users/syncofflinefreeplay": return Ok(SyncFreePlay(Me(session), obj));
				case "GET users/avatar":
				case "POST users/avatar": return Ok(Avatars(obj));
				case "GET games": return Ok(GamesOf(Me(session)));
				case "POST games/random": return Ok(GameJson(RandomGame(Me(session), obj)));
				case "POST games/create": return Ok(GameJson(CreateGame(Me(session), obj)));
				case "GET games/*": return Ok(GameJson(FindGame(arg, Me(session))));
				case "GET games/*/turns": return Ok(GetTurns(FindGame(arg, Me(session)), obj));
				case "POST games/*/turns": {
					UserRecord me = Me(session);
					return Ok(GameJson(AddTurns(FindGame(arg, me), me, body)));
				}
				case "POST games/*/accept": {
					UserRecord me = Me(session);
					return Ok(GameJson(Accept(FindGame(arg, me), me, obj)));
				}
				case "POST games/*/decline": {
					UserRecord me = Me(session);
					return Ok(GameJson(Decline(FindGame(arg, me), me)));
				}
				case "POST games/*/finish": {
					UserRecord me = Me(session);
					return Ok(GameJson(Finish(FindGame(arg, me), me, obj)));
				}
				case "POST games/*/acknowledge": {
					UserRecord me = Me(session);
					return Ok(GameJson(Acknowledge(FindGame(arg, me), me)));
				}
				case "GET gamedata": return Ok(GameData());
				case "GET news": return Ok(Catalog.News(options.News));
				case "GET version": return Ok(VersionData(obj));
			}
			throw new ApiError(404, "Not found.");
		}

		static string RouteKey(string[] path, out string arg)
		{
			arg = null;
			if (path.Length == 3 && path[0] == "users" && (path[1] == "email" || path[1] == "username")) {
				arg = path[2];
				return "users/" + path[1] + "/*";
			}
			if (path.Length >= 2 && path[0] == "games" && path[1] != "random" && path[1] != "create") {
				arg = path[1];
				string[] key = (string[]) path.Clone();
				key[1] = "*";
				return string.Join("/", key);
			}
			return string.Join("/", path);
		}

		static ServerAnswer Ok(JsonNode json)
		{
			return new ServerAnswer { Text = json.ToJsonString(Json.Options) };
		}

		// ---- users and sessions

		UserRecord Me(string session)
		{
			string id;
			if (session != null && sessions.TryGetValue(session, out id)) {
				return users[id];
			}
			throw new ApiError(401, "You are not signed in.");
		}

		UserRecord FindByEmail(string email)
		{
			if (string.IsNullOrEmpty(email)) return null;
			return users.Values.FirstOrDefault(u => string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		UserRecord FindByName(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			return users.Values.FirstOrDefault(u => string.Equals(u.Username, name.Trim(), StringComparison.OrdinalIgnoreCase));
		}

		ServerAnswer SignedIn(UserRecord u)
		{
			string token = RandomNumberGenerator.GetHexString(32, true);
			sessions[token] = u.Id;
			ServerAnswer answer = Ok(UserJson(u));
			answer.SetCookie = "session=" + token + "; Path=/";
			return answer;
		}

		ServerAnswer Register(JsonObject body)
		{
			string email = (Json.Str(body, "email") ?? string.Empty).Trim();
			string username = (Json.Str(body, "username") ?? string.Empty).Trim();
			if (!EmailSyntax.IsMatch(email)) {
				throw new ApiError(400, "That doesn't appear to be a valid email address.");
			}
			if (!NicknameSyntax.IsMatch(username)) {
				throw new ApiError(400, "Nicknames can only contain letters, digits, hyphens and underscores, and must be between 4 and 14 characters.");
			}
			if (FindByEmail(email) != null) {
				throw new ApiError(400, "An account with that email already exists.");
			}
			if (FindByName(username) != null) {
				throw new ApiError(400, "That nickname is already taken.");
			}
			UserRecord u = new UserRecord { Id = NewId(), Username = username, Email = email, Currency = options.StartingCoins };
			users.Add(u.Id, u);
			return SignedIn(u);
		}

		ServerAnswer Login(JsonObject body)
		{
			UserRecord u = FindByEmail(Json.Str(body, "email"));
			if (u == null) {
				throw new ApiError(404, "A user with that email was not found.");
			}
			if (u.PasswordHash == null) {
				throw new ApiError(401, "This account has no password yet. Use Forgot Password to set one.");
			}
			string password = Json.Str(body, "password") ?? string.Empty;
			if (!CryptographicOperations.FixedTimeEquals(Hash(password, u.PasswordSalt), u.PasswordHash)) {
				throw new ApiError(401, "Incorrect password.");
			}
			return SignedIn(u);
		}

		static byte[] Hash(string password, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
		}

		JsonNode SetPassword(UserRecord me, JsonObject body)
		{
			string password = Json.Str(body, "password") ?? string.Empty;
			if (password.Length < 6) {
				throw new ApiError(400, "Password must be at least 6 characters.");
			}
			me.PasswordSalt = RandomNumberGenerator.GetBytes(16);
			me.PasswordHash = Hash(password, me.PasswordSalt);
			me.Version++;
			return UserJson(me);
		}

		JsonNode ForgotPassword(JsonObject body, string session)
		{
			string email = Json.Str(body, "email");
			UserRecord u = FindByEmail(email);
			if (u == null) {
				throw new ApiError(404, "A user with that email was not found.");
			}
			ForgotPasswordRequests.Add(new ForgotPasswordRequest { Email = u.Email, UserId = u.Id, Time = DateTime.UtcNow });
			Log("Password reset asked for " + u.Email + " (the stand-in sends no mail)");
			return new JsonObject();
		}

		JsonNode Purchase(UserRecord me, JsonObject body)
		{
			string item = Json.Str(body, "purchase");
			if (string.IsNullOrEmpty(item)) {
				throw new ApiError(400, "No item was named.");
			}
			if (me.Purchases.Contains(item)) {
				return UserJson(me);
			}
			int price;
			if (!options.NonConsumables.TryGetValue(item, out price)) {
				price = Json.Int(body, "cost", 0);
			}
			if (price < 0) {
				throw new ApiError(400, "That price is not valid.");
			}
			Charge(me, price);
			me.Purchases.Add(item);
			me.Version++;
			return UserJson(me);
		}

		JsonNode SyncPurchases(UserRecord me, JsonObject body)
		{
			foreach (string p in Json.Strings(body, "purchases")) {
				if (!me.IapPurchases.Contains(p)) me.IapPurchases.Add(p);
			}
			foreach (string p in Json.Strings(body, "unlocks")) {
				if (!me.Purchases.Contains(p)) me.Purchases.Add(p);
			}
			me.Currency += Math.Max(0, Json.Int(body, "currency", 0));
			me.Version++;
			return UserJson(me);
		}

		JsonNode SyncFreePlay(UserRecord me, JsonObject body)
		{
			JsonArray times = body["free_play_times"] as JsonArray;
			if (times != null) {
				foreach (JsonObject t in times.OfType<JsonObject>()) {
					string faction = Json.Str(t, "faction");
					DateTime next;
					if (string.IsNullOrEmpty(faction) || !Json.TryTime(Json.Str(t, "nextTime"), out next)) continue;
					DateTime known;
					if (!me.FreePlays.TryGetValue(faction, out known) || next > known) me.FreePlays[faction] = next;
				}
			}
			me.Version++;
			return UserJson(me);
		}

		JsonNode Avatars(JsonObject body)
		{
			JsonArray list = new JsonArray();
			foreach (string id in Json.Strings(body, "users").Distinct()) {
				UserRecord u;
				if (users.TryGetValue(id, out u)) list.Add(UserJson(u));
			}
			return list;
		}

		JsonNode DeviceToken(JsonObject body, string session)
		{
			string device = Json.Str(body, "device");
			string token = Json.Str(body, "token");
			if (string.IsNullOrEmpty(device)) {
				throw new ApiError(400, "No device was named.");
			}
			string userId;
			if (session == null || !sessions.TryGetValue(session, out userId)) userId = null;
			if (string.IsNullOrEmpty(token)) deviceTokens.Remove(device);
			else deviceTokens[device] = new string[] { token, userId };
			return new JsonObject();
		}

		void Charge(UserRecord u, int coins)
		{
			if (coins < 0) {
				throw new ApiError(400, "That price is not valid.");
			}
			if (u.Currency < coins) {
				throw new ApiError(400, "Not enough coins.");
			}
			if (coins > 0) {
				u.Currency -= coins;
				u.Version++;
			}
		}

		/// <summary>Takes the side's cost from the user and records a free play of its faction; the cost.</summary>
		int PayForSide(UserRecord u, JsonObject body, string faction)
		{
			int cost = Json.Int(body, "cost", 0);
			Charge(u, cost);
			if (Json.Bool(body, "isFreePlay") && !string.IsNullOrEmpty(faction)) {
				u.FreePlays[faction] = DateTime.UtcNow.AddDays(7);
				u.Version++;
			}
			return cost;
		}

		/// <summary>Puts a player's chosen side in seat 0 (the owner's) or 1.</summary>
		static void SetSide(GameRecord g, int seat, string faction, string skin, string powerup, int cost)
		{
			powerup = powerup ?? string.Empty;
			if (seat == 0) {
				g.Faction1 = faction; g.Skin1 = skin; g.Powerup1 = powerup; g.Cost1 = cost;
			} else {
				g.Faction2 = faction; g.Skin2 = skin; g.Powerup2 = powerup; g.Cost2 = cost;
			}
		}

		int UnreadCount(UserRecord u)
		{
			int count = 0;
			foreach (GameRecord g in games) {
				int seat = g.SeatOf(u);
				if (seat < 0) continue;
				if (g.Winner >= 0) {
					if (g.AcknowledgedFinished != seat && g.AcknowledgedFinished < 2) count++;
				}
				else if (seat == 1 && !g.Accepted) {
					if (g.Turns.Count >= 1) count++;
				}
				else if (SeatForTurn(g.Turns.Count) == seat) {
					count++;
				}
			}
			return count;
		}

		JsonObject UserJson(UserRecord u)
		{
			JsonArray freePlays = new JsonArray();
			foreach (KeyValuePair<string, DateTime> fp in u.FreePlays) {
				freePlays.Add(new JsonObject { ["faction"] = fp.Key, ["nextTime"] = fp.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ") });
			}
			return new JsonObject {
				["_id"] = u.Id,
				["username"] = u.Username,
				["username_lower"] = u.Username.ToLowerInvariant(),
				["email"] = u.Email,
				["avatar"] = u.Avatar,
				["unreadCount"] = UnreadCount(u),
				["purchases"] = Json.Array(u.Purchases),
				["iap_purchases"] = Json.Array(u.IapPurchases),
				["_finishedGames"] = Json.Array(u.FinishedGames),
				["faction_free_plays"] = freePlays,
				["currency"] = u.Currency,
				["hasCoinDoubler"] = u.HasCoinDoubler,
				["hasPurchasedIAP"] = u.IapPurchases.Count > 0,
				["__v"] = u.Version,
			};
		}

		// ---- games

		/// <summary>Seat (0 = player 1) whose launch turn index is, as TurnManager.ShouldBePlayer1Turn.</summary>
		static int SeatForTurn(int index)
		{
			int firstPlayer = (index / TurnsPerRound) % 2 == 0 ? 0 : 1;
			return (index % TurnsPerRound) % 2 == firstPlayer ? 0 : 1;
		}

		GameRecord FindGame(string id, UserRecord me)
		{
			GameRecord g = games.FirstOrDefault(x => x.Id == id);
			if (g == null || g.SeatOf(me) < 0) {
				throw new ApiError(404, "That game was not found.");
			}
			return g;
		}

		JsonNode GamesOf(UserRecord me)
		{
			JsonArray list = new JsonArray();
			foreach (GameRecord g in games.Where(x => x.SeatOf(me) >= 0).OrderByDescending(x => x.LastActivity)) {
				list.Add(GameJson(g));
			}
			return list;
		}

		void CheckActiveGames(UserRecord me)
		{
			// Counted as the game's list counts them: an invitation not yet shown to the invitee
			// (no turn taken) is not active for the invitee.
			int active = games.Count(g => g.Winner < 0 && (g.User1 == me || (g.User2 == me && g.Turns.Count >= 1)));
			int limit = me.IapPurchases.Contains(Catalog.ExtraGames) ? Catalog.MaxActiveGamesUpgrade : Catalog.MaxActiveGamesDefault;
			if (active >= limit) {
				throw new ApiError(400, "You have too many active games. Finish one before starting another.");
			}
		}

		GameRecord NewGame(UserRecord owner)
		{
			DateTime now = DateTime.UtcNow;
			GameRecord g = new GameRecord { Id = NewId(), User1 = owner, Created = now, LastActivity = now };
			games.Add(g);
			return g;
		}

		GameRecord RandomGame(UserRecord me, JsonObject body)
		{
			string faction = Json.Str(body, "selectedFaction");
			CheckActiveGames(me);
			int cost = PayForSide(me, body, faction);

			GameRecord g = games.Where(x => x.IsRandom && x.User2 == null && x.Winner < 0 && x.User1 != me)
				.OrderBy(x => x.Created).FirstOrDefault();
			if (g != null) {
				g.User2 = me;
				g.LastActivity = DateTime.UtcNow;
			} else {
				g = NewGame(me);
				g.IsRandom = true;
				g.Accepted = true;
			}
			SetSide(g, g.SeatOf(me), faction, Json.Str(body, "selectedSkin"), Json.Str(body, "selectedPowerup"), cost);
			return g;
		}

		GameRecord CreateGame(UserRecord me, JsonObject body)
		{
			JsonObject game = body["game"] as JsonObject;
			if (game == null) {
				throw new ApiError(400, "No game was given.");
			}
			UserRecord other = FindByName(Json.Str(game, "user2"));
			if (other == null) {
				throw new ApiError(404, "A user with that nickname was not found.");
			}
			if (other == me) {
				throw new ApiError(400, "You can't start a game with yourself.");
			}
			string faction = Json.Str(game, "faction1");
			CheckActiveGames(me);
			int cost = PayForSide(me, body, faction);

			GameRecord g = NewGame(me);
			g.User2 = other;
			SetSide(g, 0, faction, Json.Str(game, "skin1"), Json.Str(game, "powerup1"), cost);
			return g;
		}

		JsonNode GetTurns(GameRecord g, JsonObject body)
		{
			int total = g.Turns.Count;
			int n = body.ContainsKey("numTurns") ? Json.Int(body, "numTurns", total) : total;
			n = Math.Max(0, Math.Min(n, total));
			JsonArray turns = new JsonArray();
			for (int i = total - 1; i >= total - n; i--) {
				turns.Add(g.Turns[i].DeepClone());
			}
			return new JsonObject { ["turns"] = turns, ["numTurns"] = total };
		}

		GameRecord AddTurns(GameRecord g, UserRecord me, JsonNode body)
		{
			JsonArray sent = body as JsonArray ?? (body as JsonObject)?["turns"] as JsonArray;
			if (sent == null) {
				throw new ApiError(400, "No turns were sent.");
			}
			if (g.Winner >= 0) {
				throw new ApiError(400, "This game is already finished.");
			}
			int seat = g.SeatOf(me);
			if (seat == 1 && !g.Accepted) {
				throw new ApiError(400, "Accept the invitation before taking a turn.");
			}
			List<JsonNode> added = new List<JsonNode>();
			foreach (JsonNode turn in sent) {
				int index = Json.Int(turn as JsonObject, "index", -1);
				if (index < 0) {
					throw new ApiError(400, "A turn has no index.");
				}
				int next = g.Turns.Count + added.Count;
				if (index < next) continue; // sent again after an answer that did not arrive
				if (index > next) {
					throw new ApiError(400, "Turns must be sent in order.");
				}
				if (SeatForTurn(index) != seat) {
					throw new ApiError(400, "It is not your turn.");
				}
				added.Add(turn.DeepClone());
			}
			if (added.Count > 0) {
				g.Turns.AddRange(added);
				g.LastActivity = DateTime.UtcNow;
			}
			return g;
		}

		GameRecord Accept(GameRecord g, UserRecord me, JsonObject body)
		{
			if (g.SeatOf(me) != 1) {
				throw new ApiError(400, "Only the invited player can accept this game.");
			}
			if (g.Winner >= 0) {
				throw new ApiError(400, "This game is already finished.");
			}
			if (g.Accepted) {
				return g;
			}
			string faction = Json.Str(body, "selectedFaction");
			int cost = PayForSide(me, body, faction);
			g.Accepted = true;
			SetSide(g, 1, faction, Json.Str(body, "selectedSkin"), Json.Str(body, "selectedPowerup"), cost);
			g.LastActivity = DateTime.UtcNow;
			return g;
		}

		GameRecord Decline(GameRecord g, UserRecord me)
		{
			if (g.SeatOf(me) != 1 || g.Accepted || g.Winner >= 0) {
				throw new ApiError(400, "Only an invitation that has not been accepted can be declined.");
			}
			// The owner gets back what the extra power cost; the game ends as declined (player 1
			// the winner, seen by both).
			g.User1.Currency += g.Cost1;
			g.User1.Version++;
			g.Winner = 0;
			g.AcknowledgedFinished = 2;
			EndGame(g);
			return g;
		}

		GameRecord Finish(GameRecord g, UserRecord me, JsonObject body)
		{
			int winner = Json.Int(body, "winner", -1);
			if (g.Winner >= 0) {
				if (winner == g.Winner) return g; // sent again after an answer that did not arrive
				throw new ApiError(400, "This game is already finished.");
			}
			if (g.User2 == null || (winner != 0 && winner != 1)) {
				throw new ApiError(400, "No winner was given for a game with two players.");
			}

			// The winner is the one the finishing side's game sends (its scores decide it).
			int count = g.Turns.Count;
			g.Winner = winner;
			g.AcknowledgedFinished = g.SeatOf(me);
			// Coins as the game shows them at the end: 5 a perfect launch, 25 for a win or 10 for a
			// loss, 10 a round played (40 at most) for both, all doubled with the Coin Doubler.
			g.MatchBonusCoins = Math.Min(count / TurnsPerRound * 10, 40);
			for (int seat = 0; seat < 2; seat++) {
				UserRecord u = seat == 0 ? g.User1 : g.User2;
				int earned = 0;
				for (int i = 0; i < count; i++) {
					if (SeatForTurn(i) == seat && Json.Bool(g.Turns[i]?["launchData"] as JsonObject, "perfectLaunch")) earned += 5;
				}
				int completion = seat == winner ? 25 : 10;
				bool doubled = u.HasCoinDoubler;
				if (seat == 0) { g.EarnedCoins1 = earned; g.CompletionCoins1 = completion; g.CoinsDoubled1 = doubled; }
				else { g.EarnedCoins2 = earned; g.CompletionCoins2 = completion; g.CoinsDoubled2 = doubled; }
				u.Currency += (earned + completion + g.MatchBonusCoins) * (doubled ? 2 : 1);
				u.Version++;
			}
			EndGame(g);
			return g;
		}

		void EndGame(GameRecord g)
		{
			g.LastActivity = DateTime.UtcNow;
			foreach (UserRecord u in new UserRecord[] { g.User1, g.User2 }) {
				if (u != null && !u.FinishedGames.Contains(g.Id)) {
					u.FinishedGames.Add(g.Id);
					u.Version++;
				}
			}
		}

		GameRecord Acknowledge(GameRecord g, UserRecord me)
		{
			if (g.Winner < 0) {
				throw new ApiError(400, "This game is not finished yet.");
			}
			int seat = g.SeatOf(me);
			if (g.AcknowledgedFinished < 0) g.AcknowledgedFinished = seat;
			else if (g.AcknowledgedFinished != seat && g.AcknowledgedFinished < 2) g.AcknowledgedFinished = 2;
			return g;
		}

		JsonObject GameJson(GameRecord g)
		{
			return new JsonObject {
				["_id"] = g.Id,
				["user1"] = g.User1.Username,
				["user2"] = g.User2 != null ? g.User2.Username : null,
				["_user1"] = g.User1.Id,
				["_user2"] = g.User2 != null ? g.User2.Id : null,
				["faction1"] = g.Faction1,
				["faction2"] = g.Faction2,
				["skin1"] = g.Skin1,
				["skin2"] = g.Skin2,
				["powerup1"] = g.Powerup1,
				["powerup2"] = g.Powerup2,
				["numTurns"] = g.Turns.Count,
				["accepted"] = g.Accepted,
				["resigned"] = false, // no request resigns a game
				["expired"] = false,  // nor lets one expire
				["matchBonusCoins"] = g.MatchBonusCoins,
				["earnedCoins1"] = g.EarnedCoins1,
				["earnedCoins2"] = g.EarnedCoins2,
				["completionCoins1"] = g.CompletionCoins1,
				["completionCoins2"] = g.CompletionCoins2,
				["cost1"] = g.Cost1,
				["cost2"] = g.Cost2,
				["coinsDoubled1"] = g.CoinsDoubled1,
				["coinsDoubled2"] = g.CoinsDoubled2,
				["lastActivity"] = Json.Time(g.LastActivity),
				["created"] = Json.Time(g.Created),
				["winner"] = g.Winner,
				["acknowledgedFinished"] = g.AcknowledgedFinished,
			};
		}

		// ---- configuration

		JsonNode GameData()
		{
			JsonArray consumables = new JsonArray(), nonconsumables = new JsonArray();
			foreach (KeyValuePair<string, int> p in options.Consumables) consumables.Add(new JsonObject { ["item"] = p.Key, ["cost"] = p.Value });
			foreach (KeyValuePair<string, int> p in options.NonConsumables) nonconsumables.Add(new JsonObject { ["item"] = p.Key, ["cost"] = p.Value });
			return new JsonObject {
				["_id"] = "gamedata",
				["version"] = options.Version,
				["serverUrl"] = BaseUrl,
				["serverUrlTest"] = BaseUrl,
				["gameData"] = new JsonObject {
					["purchasingEnabled"] = true,
					["maxActiveGamesDefault"] = Catalog.MaxActiveGamesDefault,
					["maxActiveGamesUpgrade"] = Catalog.MaxActiveGamesUpgrade,
				},
				["storeData"] = new JsonObject { ["consumables"] = consumables, ["nonconsumables"] = nonconsumables },
			};
		}

		JsonNode VersionData(JsonObject body)
		{
			return new JsonObject {
				["_id"] = "version",
				["version"] = options.Version,
				["forceUpdate"] = options.ForceUpdate,
				["platform"] = Json.Str(body, "platform") ?? "all",
			};
		}

		static string NewId()
		{
			return RandomNumberGenerator.GetHexString(24, true);
		}

		void Log(string line)
		{
			if (options.Log != null) options.Log.WriteLine(line);
		}
	}
}
