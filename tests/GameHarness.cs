using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the player does, in this process: a fresh world and fresh static state, the
/// first scene loaded with PlayerPrefs in a data folder, then typed commands.
/// </summary>
public sealed class GameHarness : IDisposable
{
	public readonly string DataDir;
	public PlayerSession Session { get; private set; }
	public readonly List<string> Log = new List<string>();
	readonly string serverUrl;
	static GameHarness current;

	public GameHarness(string serverUrl = null)
	{
		DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataDir);
		// With no server given, requests go to a port that nothing listens on.
		this.serverUrl = serverUrl ?? "http://127.0.0.1:9/";
		UseThisPlayer();
	}

	/// <summary>The data folder, server and log are this harness's (two players can take turns in one process).</summary>
	void UseThisPlayer()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		Debug.Sink = line => Log.Add(line);
	}

	/// <summary>Starts the game (again), as a player starting the app with the same data folder.</summary>
	public GameHarness Start()
	{
		// The player running until now quits first, its PlayerPrefs saved in its own folder.
		if (current != null && current.Session != null) current.Session.Quit();
		current = this;
		UseThisPlayer();
		Engine.Reset();
		StaticState.Restore();
		Log.Clear();
		Session = PlayerSession.Boot();
		return this;
	}

	public string Do(params string[] commands)
	{
		string output = "";
		foreach (string c in commands) output += Session.Execute(c);
		return output;
	}

	public string Screen() { return Session.Screen(); }

	/// <summary>
	/// A human turn: waits until the boat's controls are still on screen, moves the boat sideways by
	/// a drag of move pixels beside it, then pulls the boat back by the given pixels and lets go
	/// after the meter's perfect time; false when the match ended first. beforeDrag runs just before
	/// the pull.
	/// </summary>
	public bool Launch(int pull, float seconds = 0.78f, Action beforeDrag = null, int move = 0)
	{
		string last = null;
		for (int i = 0; i < 240; i++)
		{
			if (Screen().Contains("GameUI/GameOver/Result")) return false;
			string where = Do("where Controls(Clone)");
			string[] at = where.Split(' ');
			if (where == last && at.Length == 2 && float.Parse(at[1], CultureInfo.InvariantCulture) is float y && y > 0 && y < UnityEngine.Screen.height)
			{
				if (move != 0)
				{
					Do("drag 300 200 " + (300 + move) + " 200");
					(move, last) = (0, null);
					continue;
				}
				beforeDrag?.Invoke();
				Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {2} {3}", at[0], y, y - pull, seconds));
				return true;
			}
			last = where;
			Do("wait 0.5");
		}
		throw new Xunit.Sdk.XunitException("no turn came:\n" + Screen());
	}

	/// <summary>Exceptions the game's code threw during frames.</summary>
	public IEnumerable<string> Exceptions() { return Log.FindAll(l => l.StartsWith("Exception:")); }

	public void Dispose()
	{
		if (current == this) current = null;
		Engine.Reset();
		Debug.Sink = line => Console.Error.WriteLine(line);
		try { Directory.Delete(DataDir, true); } catch (IOException) { }
	}
}

/// <summary>
/// The game keeps state in static fields, which a new app start begins without: their values are
/// taken once, after the static constructors and before any test runs, and put back before each
/// start.
/// </summary>
static class StaticState
{
	const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static List<(FieldInfo field, object value)> initial;

	static IEnumerable<Type> Types()
	{
		HashSet<Type> types = new HashSet<Type>();
		foreach (Type t in typeof(Game).Assembly.GetTypes())
			for (Type b = t; b != null && b.Assembly == typeof(Game).Assembly; b = b.BaseType)
				if (!b.ContainsGenericParameters) types.Add(b);
		return types;
	}

	static object Copy(object value)
	{
		if (value is IList list && !(value is Array))
		{
			IList copy = (IList)Activator.CreateInstance(value.GetType());
			foreach (object item in list) copy.Add(item);
			return copy;
		}
		if (value is IDictionary dict)
		{
			IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
			foreach (DictionaryEntry e in dict) copy[e.Key] = e.Value;
			return copy;
		}
		return value;
	}

	public static void Restore()
	{
		if (initial == null)
		{
			initial = new List<(FieldInfo, object)>();
			foreach (Type t in Types())
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
			foreach (Type t in Types())
				foreach (FieldInfo f in t.GetFields(Statics))
					if (!f.IsLiteral && !f.IsInitOnly) initial.Add((f, Copy(f.GetValue(null))));
		}
		foreach ((FieldInfo field, object value) in initial) field.SetValue(null, Copy(value));
	}
}
