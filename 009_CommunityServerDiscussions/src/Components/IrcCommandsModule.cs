/*
 * Formatting module for forum posts. It replaces a post's FormattedBody with what
 * Formatter.FormatIrcCommands returns for that body and the poster's username.
 */
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Summary description for IrcCommandsModule.
	/// </summary>
	public class IrcCommandsModule : BaseForumFormattedBodyModule
	{
		public IrcCommandsModule()
		{
		}


		protected override void Format(CommunityServer.Discussions.Components.ForumPost post)
		{
			post.FormattedBody = CommunityServer.Components.Formatter.FormatIrcCommands(post.FormattedBody, post.Username);
		}
	}
}
