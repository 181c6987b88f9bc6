using System;
using System.IO;

namespace CommunityServer.Upgrader
{
	/// <summary>
	/// The upgrade log: one time-stamped line per message, appended to UpgradeLog.txt in the
	/// upgrader's folder ("Check the log file for details").
	/// </summary>
	public static class Logger
	{
		private static readonly object fileLock = new object();

		public static string LogFile
		{
			get { return AppDomain.CurrentDomain.BaseDirectory + "UpgradeLog.txt"; }
		}

		public static void LogMessage(string message)
		{
			lock (fileLock)
				File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
		}

		public static void LogException(Exception ex)
		{
			LogMessage("ERROR " + ex);
		}
	}
}
