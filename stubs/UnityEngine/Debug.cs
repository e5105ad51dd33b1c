// Stand-in for UnityEngine.Debug: writes the game's log to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void Log(object message, Object context) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => Console.Error.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
		public static void LogException(Exception exception, Object context) => Console.Error.WriteLine("Exception: " + exception);
		public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
		public static void LogErrorFormat(string format, params object[] args) => Console.Error.WriteLine("Error: " + string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Console.WriteLine("Warning: " + string.Format(format, args));
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
	}
}
