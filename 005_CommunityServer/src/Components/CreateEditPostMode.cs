/*
 * Tells a post editor whether to create, reply to, edit or report a post.
 */
namespace CommunityServer.Components 
{
	public enum CreateEditPostMode
	{
		NewPost,
		ReplyToPost,
		EditPost,
		ReportingPost
	}
}
