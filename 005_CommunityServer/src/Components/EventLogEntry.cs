using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// One entry of the platform's event log, stored by the data provider.
	/// </summary>
	[Serializable]
	public class EventLogEntry
	{
		private int entryID;
		private EventType eventType = EventType.Information;
		private int eventID;
		private int settingsID;
		private string message = string.Empty;
		private string category = string.Empty;
		private string machineName = Environment.MachineName;
		private DateTime eventDate = DateTime.Now;

		public int EntryID
		{
			get { return entryID; }
			set { entryID = value; }
		}

		public EventType EventType
		{
			get { return eventType; }
			set { eventType = value; }
		}

		/// <summary>
		/// A number that names the kind of event within its category.
		/// </summary>
		public int EventID
		{
			get { return eventID; }
			set { eventID = value; }
		}

		public int SettingsID
		{
			get { return settingsID; }
			set { settingsID = value; }
		}

		public string Message
		{
			get { return message; }
			set { message = value; }
		}

		public string Category
		{
			get { return category; }
			set { category = value; }
		}

		public string MachineName
		{
			get { return machineName; }
			set { machineName = value; }
		}

		public DateTime EventDate
		{
			get { return eventDate; }
			set { eventDate = value; }
		}
	}
}
