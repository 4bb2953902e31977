// Unity engine stand-in: Resources.Load finds what the host registered under a path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Host call: makes the asset under this path on its first load.</summary>
		public static void Register(string path, Func<Object> make) { makers[path] = make; assets.Remove(path); }

		public static Object Load(string path)
		{
			if (assets.TryGetValue(path, out Object o) && o) return o;
			if (!makers.TryGetValue(path, out Func<Object> make)) return null;
			o = make();
			assets[path] = o;
			return o;
		}
		public static Object Load(string path, Type type) { Object o = Load(path); return type.IsInstanceOfType(o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		internal static void Clear() { assets.Clear(); makers.Clear(); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}
}
