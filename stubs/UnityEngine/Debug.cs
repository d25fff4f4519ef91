// Part of the Unity engine stand-in: the log, written to the console (errors to stderr) and handed
// to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static bool isDebugBuild { get; set; } = true;

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);

		static void Write(LogType type, object message)
		{
			string text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
			string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
			if (type == LogType.Log) Console.Out.WriteLine(text);
			else Console.Error.WriteLine(type + ": " + (message is Exception ? message.ToString() : text));
			Application.Log(text, stack, type);
		}
	}
}
