using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Reader.Components;

namespace CommunityServer.Reader.Controls
{
	/// <summary>
	/// Base of the feed reader's skinned controls: only users the reader accepts may use them
	/// (controls open to everyone, like the roller's, override Authorize).
	/// </summary>
	public abstract class FeedReaderTemplatedWebControl : TemplatedWebControl
	{
		protected override void Authorize()
		{
			if (!ReaderConfiguration.ValidateUser(CSContext.Current.User))
				throw new CSException(CSExceptionType.AccessDenied);
		}
	}
}
