// Stand-in for Unity's Debug: writes each message to the console and raises Debug.Logged.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// (type, message): type is "log", "warning" or "error".
		public static event Action<string, string> Logged;

		public static void Log(object message) { Write("log", message); }
		public static void LogWarning(object message) { Write("warning", message); }
		public static void LogError(object message) { Write("error", message); }

		static void Write(string type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type + ": " + text);
			Action<string, string> h = Logged;
			if (h != null) h(type, text);
		}
	}
}
