using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Spam{
	/// <summary>
	/// Restricts a rule to weblog comments and trackbacks. Subclasses override CalculateSpamScore,
	/// which scores 0 unless overridden.
	/// </summary>
	public abstract class BlogSpamRule : SpamRule
	{

		public override bool IsExemptFromSpamRating(Post post, CSPostEventArgs e)
		{
			// this is a blog spam rule, so only apply it to blog posts/comments
			if (e.ApplicationType != ApplicationType.Weblog)
				return true;
			
			WeblogPost weblogPost = post as WeblogPost;
			
			if(weblogPost == null)
				return true;

			// only apply this rule to comments and trackbacks
			if (weblogPost.BlogPostType != BlogPostType.Comment && weblogPost.BlogPostType != BlogPostType.Trackback)
				return true;
			
			return false;
		}

		public override int RatePost(Post post, CSPostEventArgs e)
		{
			WeblogPost weblogPost = post as WeblogPost;
			// Posts that are not weblog posts score 0 before the exemption check runs.
			if(weblogPost == null)
				return 0;

			if(IsExemptFromSpamRating(post, e))
				return 0;

			return this.CalculateSpamScore(weblogPost, e);

		}

		public virtual int CalculateSpamScore(WeblogPost weblogPost, CSPostEventArgs e)
		{
			return 0;
		}
	}
}
