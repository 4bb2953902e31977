// The game's server stand-in: serves the Store over HTTP on 127.0.0.1 only (a request's body is
// JSON, on GET too; the session is the cookie "session").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class GameServerHost : IDisposable
	{
		readonly HttpListener listener;
		readonly Thread thread;
		volatile bool stopping;

		public Store Store { get; private set; }
		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>Starts serving on the port; 0 picks a free one.</summary>
		public static GameServerHost Start(int port)
		{
			return Start(port, new GameServerOptions());
		}

		public static GameServerHost Start(int port, GameServerOptions options)
		{
			for (int attempt = 0; ; attempt++) {
				int p = port != 0 ? port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try {
					listener.Start();
					return new GameServerHost(listener, p, options);
				}
				catch (HttpListenerException) when (port == 0 && attempt < 10) {
					listener.Close();
				}
			}
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		GameServerHost(HttpListener listener, int port, GameServerOptions options)
		{
			this.listener = listener;
			Port = port;
			Store = new Store(options);
			Store.BaseUrl = BaseUrl;
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		void Loop()
		{
			while (!stopping) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				}
				catch (Exception) {
					if (stopping || !listener.IsListening) return;
					continue;
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string[] path = SplitPath(request.RawUrl);
			ServerAnswer answer;
			try {
				answer = Answer(request, path);
			}
			catch (Exception e) {
				answer = new ServerAnswer { Status = 500, Text = "The server had a problem: " + e.Message, IsJson = false };
			}
			if (Store.Options.LogRequests && Store.Options.Log != null) {
				Store.Options.Log.WriteLine(request.HttpMethod + " " + string.Join("/", path) + " -> " + answer.Status);
			}
			try {
				byte[] bytes = Encoding.UTF8.GetBytes(answer.Text);
				response.StatusCode = answer.Status;
				response.ContentType = answer.IsJson ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
				if (answer.SetCookie != null) response.AppendHeader("Set-Cookie", answer.SetCookie);
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
			catch (Exception) {
				response.Abort(); // the client went away
			}
		}

		ServerAnswer Answer(HttpListenerRequest request, string[] path)
		{
			if ((request.HttpMethod == "POST" || request.HttpMethod == "PUT") && request.Headers["Content-Length"] == null && request.Headers["Transfer-Encoding"] == null) {
				// HttpListener has already answered 411 to this; it must change nothing.
				return new ServerAnswer { Status = 411, Text = "Send Content-Length (0 for an empty body).", IsJson = false };
			}
			string text;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) {
				text = reader.ReadToEnd();
			}
			JsonNode body = null;
			if (!string.IsNullOrWhiteSpace(text)) {
				try {
					body = JsonNode.Parse(text);
				}
				catch (JsonException) {
					return new ServerAnswer { Status = 400, Text = "The request could not be read.", IsJson = false };
				}
			}
			return Store.Handle(request.HttpMethod, path, body, SessionCookie(request.Headers["Cookie"]));
		}

		/// <summary>"/users/email/a%40b.com?x" gives users, email, a@b.com; empty parts are dropped.</summary>
		static string[] SplitPath(string rawUrl)
		{
			string path = rawUrl ?? string.Empty;
			int query = path.IndexOf('?');
			if (query >= 0) path = path.Substring(0, query);
			return path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
		}

		static string SessionCookie(string header)
		{
			if (string.IsNullOrEmpty(header)) return null;
			foreach (string part in header.Split(';')) {
				string[] pair = part.Split('=', 2);
				if (pair.Length == 2 && pair[0].Trim() == "session" && pair[1].Trim().Length > 0) return pair[1].Trim();
			}
			return null;
		}

		public void Dispose()
		{
			if (stopping) return;
			stopping = true;
			try { listener.Stop(); } catch (Exception) { }
			listener.Close();
			thread.Join(2000);
		}
	}

	/// <summary>Reading request bodies leniently and writing answers.</summary>
	static class Json
	{
		public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		static JsonValue Value(JsonObject obj, string name)
		{
			JsonNode node;
			return obj != null && obj.TryGetPropertyValue(name, out node) ? node as JsonValue : null;
		}

		public static string Str(JsonObject obj, string name)
		{
			JsonValue v = Value(obj, name);
			if (v == null) return null;
			return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
		}

		public static int Int(JsonObject obj, string name, int fallback)
		{
			JsonValue v = Value(obj, name);
			if (v == null) return fallback;
			double d;
			if (v.GetValueKind() == JsonValueKind.Number) return (int) Math.Round(v.GetValue<double>());
			if (v.GetValueKind() == JsonValueKind.String && double.TryParse(v.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return (int) Math.Round(d);
			return fallback;
		}

		public static bool Bool(JsonObject obj, string name)
		{
			JsonValue v = Value(obj, name);
			if (v == null) return false;
			if (v.GetValueKind() == JsonValueKind.True) return true;
			return v.GetValueKind() == JsonValueKind.String && string.Equals(v.GetValue<string>(), "true", StringComparison.OrdinalIgnoreCase);
		}

		public static List<string> Strings(JsonObject obj, string name)
		{
			List<string> list = new List<string>();
			JsonNode node;
			if (obj != null && obj.TryGetPropertyValue(name, out node) && node is JsonArray) {
				foreach (JsonNode item in (JsonArray) node) {
					if (item is JsonValue && item.GetValueKind() == JsonValueKind.String) list.Add(item.GetValue<string>());
				}
			}
			return list;
		}

		public static JsonArray Array(IEnumerable<string> items)
		{
			JsonArray array = new JsonArray();
			foreach (string s in items) array.Add(s);
			return array;
		}

		public static string Time(DateTime utc)
		{
			return utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
		}

		public static bool TryTime(string text, out DateTime utc)
		{
			return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out utc);
		}
	}
}
