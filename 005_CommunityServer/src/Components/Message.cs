using System;

namespace CommunityServer.Components
{
	/// <summary>
	/// A text the message page shows for one CSExceptionType: a title and a body.
	/// </summary>
	[Serializable]
	public class Message
	{
		private int messageID;
		private string title = string.Empty;
		private string body = string.Empty;

		public int MessageID
		{
			get { return messageID; }
			set { messageID = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public string Body
		{
			get { return body; }
			set { body = value; }
		}
	}
}
