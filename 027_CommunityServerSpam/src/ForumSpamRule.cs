using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Spam
{
	public abstract class ForumSpamRule  : SpamRule
	{
		/// <summary>
		/// Any post that is not a ForumPost, or that is exempt, scores 0 before the subclass score
		/// is reached.
		/// </summary>
		public override int RatePost(Post post, CSPostEventArgs e)
		{
			ForumPost forumPost = post as ForumPost;
			
			// Return 0 points if the post isn't a forum post type or if this rule is exempt for some reason.
			if(forumPost == null || IsExemptFromSpamRating(post,e) ) return 0;

			return CalculateSpamScore(forumPost,e);
		}

		/// <summary>
		/// A post is exempt unless it is in the forum application, is a ForumPost, and its author
		/// is not a forum administrator.
		/// </summary>
		public override bool IsExemptFromSpamRating(Post post, CSPostEventArgs e)
		{
			if(e.ApplicationType != ApplicationType.Forum)	// Return true if the post isn't a forum post
				return true;
			
			ForumPost forumPost = post as ForumPost;
			if(forumPost == null)		// Return true if the post isn't a forum post
				return true;

			if(forumPost.User.IsForumAdministrator)		// Return true if the post author is a forum administrator
				return true;

			return false;
		}

		/// <summary>
		/// The base score is 0, so a subclass that does not override this adds nothing.
		/// </summary>
		public virtual int CalculateSpamScore(ForumPost forumPost, CSPostEventArgs e) 
		{
			return 0;
		}
	}
}
