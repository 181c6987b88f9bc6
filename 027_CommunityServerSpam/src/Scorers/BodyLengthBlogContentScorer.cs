/*
 * Adds a fixed penalty to blog comments and trackbacks whose trimmed body is shorter than a
 * configured length, working through the ConfigurableContentScorerBase TryGetScore contract. Every
 * path returns true with score preset to 0, so content it skips simply scores nothing.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Spam.Rules;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Spam.Scorers
{
	/// <summary>
	/// Determines the spam status of a comment and adds points if the length is less than than the minimum
	/// length specified
	/// </summary>
	public class BodyLengthBlogContentScorer : ConfigurableContentScorerBase
	{
		private Guid _contentScorerId = new Guid("843ACA49-6342-4997-A98C-F7A948B32111");

		private int defaultPoints = 5;
		private int defaultLength = 10;

		public override Guid ContentScorerId
		{
			get { return _contentScorerId; }
		}

		public override string ScorerName
		{
			get { return "Comment Length Blog Spam Rule"; }
		}

		public override string ScorerDescription
		{
			get { return "Requires comments meet a certain minimum length"; }
		}

		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			score = 0;

			//only operate on blog comments

			if (!scoreableContent.SourceType.Equals(typeof(CommunityServer.Blogs.Components.WeblogPost)))
				return true;

			//only operate on comments

			if (scoreableContent.SourceObject == null)
				return true;

			CommunityServer.Blogs.Components.WeblogPost post = scoreableContent.SourceObject as CommunityServer.Blogs.Components.WeblogPost;

			// Past the exact-type WeblogPost SourceType check above, only Comment and Trackback
			// posts reach the length test.
			if (post == null || (post.BlogPostType != CommunityServer.Blogs.Components.BlogPostType.Comment && post.BlogPostType != CommunityServer.Blogs.Components.BlogPostType.Trackback))
				return true;

			int points = GetIntValue("points", defaultPoints);
			int len = GetIntValue("length", defaultLength);

			// With the defaults (length 10, points 5), a body of "  nice post " trims to 9
			// characters and scores 5; a null body also scores 5.
			if(post.Body == null || post.Body.Trim().Length < len)
			{
				score = points;
			}

			return true;
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			// The keys "points" and "length" must match the names read in TryGetScore.
			PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("spamOptions", "Spam Settings", 0) };
			groups[0].Properties.Add(new Property("points", "Points for failure", PropertyType.Int, 0, defaultPoints.ToString()));
			groups[0].Properties.Add(new Property("length", "Minimum body length", PropertyType.Int, 1, defaultLength.ToString()));

			return groups;
		}
	}
}
