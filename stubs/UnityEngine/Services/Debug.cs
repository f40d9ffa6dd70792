// Stand-in for Unity's Debug and Gizmos: log lines go to standard output ("Warning: " / "Error: " prefixes); drawing is inert.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + Text(message));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + Text(message));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		public static void LogException(Exception exception)
		{
			LogError(exception);
		}

		/// <summary>
		/// Draws nothing in this stub, while Unity draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawIcon(Vector3 center, string name)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
