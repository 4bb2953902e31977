// Unity engine stand-in: the host's side of the engine. Keeps the scene, runs the lifecycle and the
// frame loop on simulated time, loads registered levels and destroys objects at the end of a frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Simulated seconds one frame lasts.</summary>
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<Component> live = new List<Component>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<(string name, AsyncOperation op)> pendingLevels = new List<(string, AsyncOperation)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int building;

		/// <summary>Hooks for the engine's own systems: input before the frame, physics on each fixed step.</summary>
		public static event Action FrameStarting, FixedStep, FrameEnded, WorldReset;
		/// <summary>Exceptions thrown by game code during frames (logged, as Unity does, and counted).</summary>
		public static int ExceptionCount;

		internal static void Register(GameObject go)
		{
			scene.Add(go);
			if (building > 0 && prefabDepth > 0) go.inScene = false;
		}
		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in scene.ToArray()) if (go.inScene && !go.destroyed) yield return go;
		}

		/// <summary>Every live component in the scene, in the order they were added.</summary>
		public static IEnumerable<Component> Components() { return live.ToArray(); }

		// ---- lifecycle ----

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null && t != typeof(Component); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			methods[(type, name)] = m;
			return m;
		}

		internal static object Call(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static void CallLifecycle(Component c, string name)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			object result = Call(c, m, null);
			if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
				mb.StartCoroutine(routine);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.inScene) live.Add(c);
			if (building == 0) RefreshComponent(c);
		}

		/// <summary>Runs Awake, OnEnable or OnDisable as the component's state now calls for.</summary>
		internal static void RefreshComponent(Component c)
		{
			if (building > 0 || c.destroyed) return;
			GameObject go = c.gameObject;
			bool active = go.inScene && go.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				CallLifecycle(c, "Awake");
			}
			bool enabled = active && c.IsEnabled && !c.destroyed && go.activeInHierarchy;
			if (enabled == c.enabledActive) return;
			c.enabledActive = enabled;
			if (enabled) CallLifecycle(c, "OnEnable");
			else
			{
				CallLifecycle(c, "OnDisable");
				if (c is MonoBehaviour mb && !go.activeInHierarchy) mb.StopAllCoroutines();
			}
		}

		internal static void Refresh(GameObject root)
		{
			if (building > 0) return;
			foreach (Transform t in root.transform.SelfAndDescendants())
				foreach (Component c in t.gameObject.components.ToArray()) RefreshComponent(c);
		}

		internal static void ParentChanged(GameObject go)
		{
			bool inScene = go.transform.parent == null ? go.inScene : go.transform.parent.gameObject.inScene;
			if (inScene && !go.inScene) SetInScene(go, true);
			Refresh(go);
		}

		static void SetInScene(GameObject root, bool inScene)
		{
			foreach (Transform t in root.transform.SelfAndDescendants())
			{
				t.gameObject.inScene = inScene;
				foreach (Component c in t.gameObject.components) { live.Remove(c); if (inScene) live.Add(c); }
			}
		}

		static int prefabDepth;

		/// <summary>Builds objects that live outside the scene (a prefab or a Resources object): nothing runs on them until instantiated.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			building++; prefabDepth++;
			GameObject root;
			try { root = build(); }
			finally { building--; prefabDepth--; }
			SetInScene(root, false);
			return root;
		}

		/// <summary>Runs a level builder: its objects are wired before any wakes, then Awake and OnEnable run for the whole level.</summary>
		public static void Build(Action builder)
		{
			building++;
			try { builder(); }
			finally { building--; }
			if (building == 0) foreach (GameObject go in SceneObjects()) if (go.transform.parent == null) Refresh(go);
		}

		// ---- levels and resources ----

		public static void RegisterLevel(string name, Action builder) { levels[name] = builder; }

		internal static AsyncOperation LoadLevel(string name)
		{
			AsyncOperation op = new AsyncOperation();
			if (!levels.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered"); op.done = true; }
			else pendingLevels.Add((name, op));
			return op;
		}

		public static void LoadLevelNow(string name)
		{
			AsyncOperation op = LoadLevel(name);
			if (!op.isDone) { pendingLevels.RemoveAt(pendingLevels.Count - 1); Build(levels[name]); }
		}

		// ---- destroying ----

		internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<Transform> all = new List<Transform>(go.transform.SelfAndDescendants());
				foreach (Transform t in all)
					foreach (Component c in t.gameObject.components.ToArray()) RemoveComponent(c);
				foreach (Transform t in all) { t.gameObject.destroyed = true; scene.Remove(t.gameObject); }
				if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed");
			else if (obj is Component comp) { RemoveComponent(comp); comp.gameObject.components.Remove(comp); }
			else obj.destroyed = true;
		}

		static void RemoveComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.enabledActive) { c.enabledActive = false; CallLifecycle(c, "OnDisable"); }
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			if (c.awoken) CallLifecycle(c, "OnDestroy");
			c.destroyed = true;
			live.Remove(c);
		}

		// ---- the frame loop ----

		/// <summary>Runs one frame: starts, fixed steps with physics, Update, coroutines, LateUpdate, then destroys.</summary>
		public static void Step()
		{
			Time.BeginFrame(FrameTime);
			foreach ((string name, AsyncOperation op) in pendingLevels.ToArray())
			{
				pendingLevels.Remove((name, op));
				Build(levels[name]);
				op.done = true;
			}
			FrameStarting?.Invoke();
			RunStarts();
			while (Time.NextFixedStep())
			{
				ForEachEnabled("FixedUpdate");
				ResumeCoroutines(true);
				FixedStep?.Invoke();
			}
			ForEachEnabled("Update");
			ResumeCoroutines(false);
			ForEachEnabled("LateUpdate");
			FrameEnded?.Invoke();
			foreach ((Object obj, float time) d in destroyQueue.ToArray())
				if (d.time <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
		}

		/// <summary>Runs frames until the given simulated seconds have passed.</summary>
		public static void Run(float seconds)
		{
			float end = Time.unscaledTime + seconds - FrameTime * 0.5f;
			do Step(); while (Time.unscaledTime < end);
		}

		static void RunStarts()
		{
			foreach (Component c in live.ToArray())
				if (c.enabledActive && !c.started && !c.destroyed) { c.started = true; CallLifecycle(c, "Start"); }
		}

		/// <summary>
		/// Calls the method on each component enabled and started when the pass begins; one enabled
		/// during the pass (e.g. a panel shown by a click) has its first call next frame, so a key
		/// press that frame reaches it no more.
		/// </summary>
		static void ForEachEnabled(string name)
		{
			foreach (Component c in live.FindAll(c => c.enabledActive && c.started))
			{
				if (!c.enabledActive || c.destroyed) continue;
				MethodInfo m = Method(c.GetType(), name);
				if (m != null) Call(c, m, null);
			}
		}

		static void ResumeCoroutines(bool fixedStep)
		{
			foreach (Component c in live.ToArray())
				if (c is MonoBehaviour mb && mb.coroutines.Count > 0)
					foreach (Coroutine co in mb.coroutines.ToArray()) co.Resume(fixedStep);
		}

		/// <summary>Sends OnApplicationPause(paused) to every live behaviour.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (Component c in live.ToArray())
			{
				MethodInfo m = c.destroyed ? null : Messages.Find(c.GetType(), "OnApplicationPause").Length > 0 ? Messages.Find(c.GetType(), "OnApplicationPause")[0] : null;
				if (m != null) Call(c, m, m.GetParameters().Length == 1 ? new object[] { paused } : null);
			}
		}

		/// <summary>Empties the world and the clock, so each test starts as a fresh player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray()) go.destroyed = true;
			scene.Clear(); live.Clear(); destroyQueue.Clear(); pendingLevels.Clear(); levels.Clear();
			building = prefabDepth = 0;
			ExceptionCount = 0;
			Time.Reset();
			Resources.Clear();
			PlayerPrefs.Reload();
			WorldReset?.Invoke();
		}
	}
}
