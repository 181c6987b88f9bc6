using System;
using System.Diagnostics;

namespace Minonex.Lib
{
	/// <summary>
	/// The process's own diagnostic log (not the user-visible action log): timestamped lines to
	/// the trace listeners the host configures.
	/// </summary>
	public class LocalLog
	{
		public static void Log(string message)
		{
			Write("Info", message);
		}

		/// <summary>A line from the named source (empty: none).</summary>
		public static void Log(string message, string source)
		{
			Write("Info", source == null || source == "" ? message : source + ": " + message);
		}

		public static void Info(string message)
		{
			Write("Info", message);
		}

		/// <summary>The message with {0}, {1}, ... filled from the arguments.</summary>
		public static void Info(string message, params object[] args)
		{
			Write("Info", string.Format(message, args));
		}

		public static void Warning(string message)
		{
			Write("Warning", message);
		}

		public static void Error(string message)
		{
			Write("Error", message);
		}

		private static void Write(string level, string message)
		{
			Trace.WriteLine(DateTime.Now.ToString("s") + " " + message, level);
		}
	}
}
