/*
 * Writes mail gateway messages to the site event log, each as an entry in the MailRoom category
 * with event id 777 and the current site's settings id. All four methods build the same kind of
 * entry.
 */
using System;
using System.Net.Mail;

using CommunityServer.Components;

namespace CommunityServer.MailGateway.MailRoom
{
	public class Logger
	{
		public static void Write(int connectionID, string message)
		{
            EventLogEntry evt = new EventLogEntry();
			evt.Message = String.Format(message);
			evt.Category = "MailRoom";
			evt.EventID = 777;
			evt.SettingsID = CSContext.Current.SiteSettings.SettingsID;

			EventLogs.Write(evt);
		}

		public static void WriteDebug(string message)
		{
            EventLogEntry evt = new EventLogEntry();
			evt.Message = String.Format(message);
			evt.Category = "MailRoom";
			evt.EventID = 777;
			evt.SettingsID = CSContext.Current.SiteSettings.SettingsID;

			EventLogs.Write(evt);

		}

		/// <summary>
		/// Besides the event log entry, the exception is wrapped in a CSException of type
		/// UnknownError and logged on its own, so its details are kept.
		/// </summary>
		public static void WriteError(string message, Exception ex)
		{
            EventLogEntry evt = new EventLogEntry();
			evt.Message = String.Format(message);
			evt.Category = "MailRoom";
			evt.EventID = 777;
			evt.SettingsID = CSContext.Current.SiteSettings.SettingsID;

			EventLogs.Write(evt);
			new CSException(CSExceptionType.UnknownError, "Evolution Exception - NOTE: Processing Continues - Exception Occured while processing a subform or control - this is only a message.", ex).Log();
		}
		

		public static void WriteWarning(string message)
		{

            EventLogEntry evt = new EventLogEntry();
			evt.Message =	String.Format(message);
			evt.Category = "MailRoom";
			evt.EventID = 777;
			evt.SettingsID = CSContext.Current.SiteSettings.SettingsID;

			EventLogs.Write(evt);
		}
	}
}
