// Unity engine stand-in: the log, printed to standard error.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		/// <summary>Where log lines go; standard error unless the host points it elsewhere.</summary>
		public static Action<string> Sink = line => Console.Error.WriteLine(line);

		public static void Log(object message) { Sink(Convert.ToString(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Sink("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Sink("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception)
		{
			Engine.ExceptionCount++;
			Sink("Exception: " + exception);
		}
	}
}
