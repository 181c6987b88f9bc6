namespace CommunityServer.Components
{
	/// <summary>
	/// Arguments of the post events: besides the state, where the post is rendered for, and the
	/// [name:param...] parts of its formatted body that render handlers replace.
	/// </summary>
	public class CSPostEventArgs : CSEventArgs
	{
		private IContent content;
		private PostTarget target = PostTarget.Unknown;
		private TextPartSet textParts;

		public CSPostEventArgs(IContent content, ObjectState state, ApplicationType applicationType) : base(state, applicationType)
		{
			this.content = content;
		}

		public CSPostEventArgs(IContent content, ObjectState state, ApplicationType applicationType, PostTarget target) : this(content, state, applicationType)
		{
			this.target = target;
		}

		public PostTarget Target
		{
			get { return target; }
		}

		/// <summary>
		/// Parsed from the formatted body on first use.
		/// </summary>
		public TextPartSet TextParts
		{
			get
			{
				if (textParts == null)
					textParts = TextPartManager.Parse(content == null || content.FormattedBody == null ? string.Empty : content.FormattedBody);
				return textParts;
			}
		}
	}
}
