namespace CommunityServer.Components
{
	/// <summary>
	/// Arguments of the message events: the state, where the message is rendered for, and the
	/// [name:param...] parts of its body.
	/// </summary>
	public class CSMessageEventArgs : CSEventArgs
	{
		private MessageBase message;
		private PostTarget target = PostTarget.Unknown;
		private TextPartSet textParts;

		public CSMessageEventArgs(MessageBase message, ObjectState state) : base(state, ApplicationType.Messaging)
		{
			this.message = message;
		}

		public CSMessageEventArgs(MessageBase message, ObjectState state, PostTarget target) : this(message, state)
		{
			this.target = target;
		}

		public PostTarget Target
		{
			get { return target; }
		}

		public TextPartSet TextParts
		{
			get
			{
				if (textParts == null)
					textParts = TextPartManager.Parse(message == null || message.Body == null ? string.Empty : message.Body);
				return textParts;
			}
		}
	}
}
