/*
 * Sends all logging through one static log4net logger, checking whether each level is enabled
 * before writing to it; debug messages also go to the diagnostics debug output.
 */
using log4net;
using System.Reflection;

namespace Valbeto.Tasks
{
	public class Logger
	{

		/// <summary>
		/// Named after the Logger class itself, so messages share one logger whichever class calls
		/// in.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private static bool isRunningTest = false;

		#region Public Properties
		public static bool IsRunningTest
		{
			get { return isRunningTest; }
			set { isRunningTest = value; }
		}
		#endregion

		#region Public Static Methods
		public static void Write(string message)
		{
			System.Type type = MethodBase.GetCurrentMethod().DeclaringType;

			if (log.IsInfoEnabled)
				log.Info(message);

		}
		public static void WriteDebug(string message)
		{
			if (log.IsDebugEnabled)
				log.Debug(message);

			// Written even when log4net has debug level turned off.
			System.Diagnostics.Debug.WriteLine(message);
		}
		public static void WriteError(string message, System.Exception e)
		{
            if (log.IsErrorEnabled)
                log.Error(message, e);

		}

		public static void WriteWarning(string message)
		{
			if (log.IsWarnEnabled)
				log.Warn(message);
		}
		#endregion
	}
}
