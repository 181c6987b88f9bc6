#region

using CommunityServer.Components;


#endregion

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// A module to format posts which allows users to post formatted source code formatting goodness. 
	/// </summary>
	public class SourceCodeModule : BaseForumFormattedBodyModule
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public SourceCodeModule() { }

		/// <summary>
		/// Format the post
		/// </summary>
		/// <param name="post">Post to format</param>
		protected override void Format(ForumPost post)
		{
			// Works on FormattedBody, not Body, so code blocks are encoded on top of any
			// formatting applied by earlier modules.
			post.FormattedBody = Transforms.EncodeCodeBlocks(post.FormattedBody);
		}
	}
}
