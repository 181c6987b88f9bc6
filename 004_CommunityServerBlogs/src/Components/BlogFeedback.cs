/*
 * Applies moderation actions to a batch of blog feedback posts by ID: deleting them, flipping
 * their approval, or swapping them between the comment and personal comment types. The two toggle
 * methods load each post, skip any post whose section is not the given weblog, change one field,
 * and save the post through WeblogPosts.Update. Delete passes the section to WeblogPosts.Delete
 * instead of checking it here.
 */
using System.Data.Common;
using CommunityServer;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Blogs.Components 
{
	/// <summary>
	/// Summary description for BlogFeedback.
	/// </summary>
	public sealed class BlogFeedback
	{
		private BlogFeedback() {}

		public static void DeleteFeedback(int userID, int sectionID, int[] postIDs)
		{
			foreach ( int postID in postIDs )
			{
				WeblogPosts.Delete(sectionID, postID, BlogPostType.Comment, userID);
			}
		}

		public static void ToggleApproveFeedback(int userID, int weblogID, int[] postIDs)
		{
			foreach ( int postID in postIDs )
			{
				WeblogPost post = WeblogPosts.GetPost(postID, false, false, true);
				// Posts from any other weblog are skipped without error, so a bad ID in the array
				// does not stop the rest.
				if (weblogID == post.SectionID)
				{
					post.IsApproved = !post.IsApproved;
					post.Excerpt = Globals.HtmlDecode(post.Excerpt);
					post.FormattedBody = post.Body;
					WeblogPosts.Update(post, userID, false);
				}
			}
		}

		public static void TogglePersonalFeedback(int userID, int weblogID, int[] postIDs)
		{
			foreach ( int postID in postIDs )
			{
				WeblogPost post = WeblogPosts.GetPost(postID, false, false, true);
				if (weblogID == post.SectionID) {
					// Posts of any other type keep their type but are still decoded and saved
					// below.
					if (post.BlogPostType == BlogPostType.Comment)
						post.BlogPostType = BlogPostType.PersonalComment;
					else if (post.BlogPostType == BlogPostType.PersonalComment)
						post.BlogPostType = BlogPostType.Comment;
					post.Excerpt = Globals.HtmlDecode(post.Excerpt);
					post.FormattedBody = post.Body;
					WeblogPosts.Update(post, userID, false);
				}
			}
		}
	}

}
