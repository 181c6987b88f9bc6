using System;
using System.Diagnostics;

namespace Minonex
{
	/// <summary>
	/// Log of what the plug-ins do: a message (mostly a message id, "MSGID_...", resolved for display later)
	/// with its arguments, written as one line per entry to the trace listeners the host configures.
	/// </summary>
	public class ActionLog
	{
		public static void Info(string message, params string[] args) { Write("Info", message, args); }

		public static void Warn(string message, params string[] args) { Write("Warning", message, args); }

		public static void Err(string message, params string[] args) { Write("Error", message, args); }

		/// <summary>The text of one entry: the message with its arguments filled in ({0}, {1} ...), or listed after it.</summary>
		public static string Format(string message, string[] args)
		{
			if (args == null || args.Length == 0)
				return message;
			if (message != null && message.IndexOf("{0}") >= 0)
				return String.Format(message, (object[])args);
			return message + ": " + String.Join(", ", args);
		}

		private static void Write(string level, string message, string[] args)
		{
			Trace.WriteLine(DateTime.Now.ToString("s") + " " + Format(message, args), level);
		}
	}
}
