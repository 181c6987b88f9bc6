/*
 * Carries rendered content and its post target to render handlers. TextParts are parsed from the
 * content on first access and cached.
 */
namespace CommunityServer.Components
{
	public class RenderEventArgs
	{
		private TextPartSet _textparts = null;

		private string _renderedContent = null;

		private PostTarget _target;
		public RenderEventArgs( string renderedContent, PostTarget target )
		{
			this._renderedContent = renderedContent;
			this._target = target;
		}

		public PostTarget Target {
			get { return _target; }
		}

		public TextPartSet TextParts 
		{
			get
			{
				// The parse uses the content present at first access and is reused afterwards.
				if (_textparts == null)
					_textparts = TextPartManager.Parse(_renderedContent);

				return _textparts;
			}
		}

		public string RenderedContent 
		{
			get { return _renderedContent; }
			set { _renderedContent = value; }
		}
	}
}
