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

		public static void Info(string message)
		{
			Write("Info", message);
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
