// Unity engine stand-in: AndroidJavaObject/AndroidJavaClass. There is no Java here: each call logs one line and answers a default.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;

		internal AndroidJavaObject(string className, bool log, object[] args)
		{
			this.className = className;
			if (log) Debug.Log("AndroidJavaObject: new " + className + "(" + Args(args) + ")");
		}

		public AndroidJavaObject(string className, params object[] args) : this(className, true, args) { }

		internal static string Args(object[] args)
		{
			if (args == null || args.Length == 0) return "";
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
				parts[i] = args[i] == null ? "null" : args[i] is string s ? "\"" + s + "\""
					: args[i] is AndroidJavaObject o ? o.className : Convert.ToString(args[i], CultureInfo.InvariantCulture);
			return string.Join(", ", parts);
		}

		/// <summary>The default answer of a Java call: a stand-in object for an object type, else default(T).</summary>
		internal T Answer<T>(string what)
		{
			// Object-typed answers are never null here, unlike Unity, where a Java call or field
			// can give null.
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(className + "." + what, false, null);
			return default(T);
		}

		void LogCall(string kind, string method, object[] args) { Debug.Log("AndroidJava: " + kind + className + "." + method + "(" + Args(args) + ")"); }
		void Field(string kind, string field) { Debug.Log("AndroidJava: " + kind + className + "." + field); }

		public void Call(string methodName, params object[] args) { LogCall("", methodName, args); }
		public T Call<T>(string methodName, params object[] args) { LogCall("", methodName, args); return Answer<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { LogCall("static ", methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { LogCall("static ", methodName, args); return Answer<T>(methodName); }
		public T Get<T>(string fieldName) { Field("get ", fieldName); return Answer<T>(fieldName); }
		public T GetStatic<T>(string fieldName) { Field("get static ", fieldName); return Answer<T>(fieldName); }

		/// <summary>
		/// Does nothing here, while Unity's Dispose releases the reference to the Java object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false, null) { Debug.Log("AndroidJavaClass: " + className); }
	}
}
