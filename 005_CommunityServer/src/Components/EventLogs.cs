using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// Writes and reads the platform's event log through the data provider. Without a settings ID
	/// the entry belongs to the current site.
	/// </summary>
	public class EventLogs
	{
		private EventLogs()
		{
		}

		public static void Write(EventLogEntry entry)
		{
			CommonDataProvider.Instance().WriteEventLogEntry(entry);
		}

		public static void Write(string message, string category, int eventID, EventType eventType, int settingsID)
		{
			EventLogEntry entry = new EventLogEntry();
			entry.Message = message;
			entry.Category = category;
			entry.EventID = eventID;
			entry.EventType = eventType;
			entry.SettingsID = settingsID;
			Write(entry);
		}

		public static void Info(string message, string category, int eventID)
		{
			Info(message, category, eventID, CurrentSettingsID());
		}

		public static void Info(string message, string category, int eventID, int settingsID)
		{
			Write(message, category, eventID, EventType.Information, settingsID);
		}

		public static void Warn(string message, string category, int eventID)
		{
			Warn(message, category, eventID, CurrentSettingsID());
		}

		public static void Warn(string message, string category, int eventID, int settingsID)
		{
			Write(message, category, eventID, EventType.Warning, settingsID);
		}

		/// <summary>
		/// The exception text is appended to the message.
		/// </summary>
		public static void Warn(string message, string category, int eventID, Exception ex, int settingsID)
		{
			Write(message + Environment.NewLine + ex.ToString(), category, eventID, EventType.Warning, settingsID);
		}

		public static void Debug(string message, string category, int eventID)
		{
			Debug(message, category, eventID, CurrentSettingsID());
		}

		public static void Debug(string message, string category, int eventID, int settingsID)
		{
			Write(message, category, eventID, EventType.Debug, settingsID);
		}

		/// <summary>
		/// Removes the entries older than the given date.
		/// </summary>
		public static void Clear(DateTime date)
		{
			CommonDataProvider.Instance().ClearEventLog(date);
		}

		private static int CurrentSettingsID()
		{
			return CSContext.Current.SettingsID;
		}
	}
}
