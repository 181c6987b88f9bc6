using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web;

namespace Minonex.Lib
{
	/// <summary>How important a log line is; lines below the level Init was given are not written.</summary>
	public enum LogLevel { Debug, Info, Warning, Error }

	/// <summary>Hands the host a log file opened by Init, to add as a trace listener (name: the log's prefix).</summary>
	public delegate void AddTraceListener(Stream stream, string name);

	/// <summary>
	/// The process's own diagnostic log (not the user-visible action log): timestamped lines to
	/// the trace listeners the host configures.
	/// </summary>
	public class LocalLog
	{
		/// <summary>Log files older than this many days are deleted when the log is opened (0: kept).</summary>
		public static int MaxDaysToKeepLogs = 0;
		/// <summary>Lines name the requested page / the thread they come from (off unless the host turns them on).</summary>
		public static bool ShowPageName = false;
		public static bool ShowThreadId = false;
		private static LogLevel minimumLevel = LogLevel.Debug;

		/// <summary>
		/// Opens today's log file PREFIXyyyyMMdd.log in the folder (null: the temp folder), deleting the
		/// prefix's files older than MaxDaysToKeepLogs, and hands it to addListener; lines below level are dropped.
		/// </summary>
		public static void Init(LogLevel level, string folder, string prefix, AddTraceListener addListener)
		{
			minimumLevel = level;
			if (folder == null)
				folder = Path.GetTempPath();
			Directory.CreateDirectory(folder);
			if (MaxDaysToKeepLogs > 0)
				foreach (string old in Directory.GetFiles(folder, prefix + "*.log"))
					if (File.GetLastWriteTime(old) < DateTime.Now.AddDays(-MaxDaysToKeepLogs))
						File.Delete(old);
			Stream stream = new FileStream(Path.Combine(folder, prefix + DateTime.Now.ToString("yyyyMMdd") + ".log"),
				FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
			if (addListener != null)
				addListener(stream, prefix);
		}

		public static void Log(string message)
		{
			Write(LogLevel.Info, message);
		}

		/// <summary>A line from the named source (empty: none).</summary>
		public static void Log(string message, string source)
		{
			Write(LogLevel.Info, source == null || source == "" ? message : source + ": " + message);
		}

		public static void Info(string message)
		{
			Write(LogLevel.Info, message);
		}

		/// <summary>The message with {0}, {1}, ... filled from the arguments.</summary>
		public static void Info(string message, params object[] args)
		{
			Write(LogLevel.Info, string.Format(message, args));
		}

		public static void Warning(string message)
		{
			Write(LogLevel.Warning, message);
		}

		/// <summary>A warning with the exception that caused it.</summary>
		public static void Warning(string message, Exception e)
		{
			Write(LogLevel.Warning, message + ": " + e);
		}

		public static void Error(string message)
		{
			Write(LogLevel.Error, message);
		}

		private static void Write(LogLevel level, string message)
		{
			if (level < minimumLevel)
				return;
			string where = "";
			if (ShowThreadId)
				where += "[" + Thread.CurrentThread.ManagedThreadId + "] ";
			if (ShowPageName && HttpContext.Current != null)
				where += HttpContext.Current.Request.Path + " ";
			Trace.WriteLine(DateTime.Now.ToString("s") + " " + where + message, level.ToString());
		}
	}
}
