namespace CommunityServer.Components
{
	/// <summary>
	/// Text that is no post (theme HTML, signatures, profile texts, content fragments) shown
	/// through the same rendering as posts: the render modules (emoticons, links, censoring ...)
	/// get it before it is shown.
	/// </summary>
	public class GenericContent : IContent
	{
		private string _body;
		private string _formattedBody;

		public GenericContent(string body)
		{
			_body = body;
			_formattedBody = body;
		}

		public string Body
		{
			get { return _body; }
			set { _body = value; }
		}

		public string FormattedBody
		{
			get { return _formattedBody; }
			set { _formattedBody = value; }
		}

		/// <summary>
		/// The text as shown for the target, after the render modules ran on a copy.
		/// </summary>
		public string RenderedBody(PostTarget target)
		{
			GenericContent copy = new GenericContent(_body);
			copy._formattedBody = _formattedBody;
			CSEvents.PreRenderPost(copy, ApplicationType.Unknown, target);
			return copy.FormattedBody ?? string.Empty;
		}
	}
}
