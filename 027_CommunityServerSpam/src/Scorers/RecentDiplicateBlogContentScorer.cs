using System;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Spam.Scorers
{
	/// <summary>
	/// This rule will check for duplicate username, body, trackback name, and title url in recent comments.
	/// </summary>
	public class RecentDiplicateBlogContentScorer : ConfigurableContentScorerBase
	{
		private static readonly Guid _contentScorerId = new Guid("87A2A9F8-A24F-4469-B137-5CB18480A51B");
		
		private static readonly int defaultPointsPerDuplicate = 5;
		private static readonly int defaultCommentsToCheckCount = 20;
		
		public override Guid ContentScorerId
		{
			get { return _contentScorerId; }
		}

		public override string ScorerName
		{
			get { return "Recent Duplicate Blog Spam Rule"; }
		}

		public override string ScorerDescription
		{
			get { return "This rule will check for duplicate username, body, trackback name, and title url in recent comments."; }
		}
		
		/// <summary>
		/// Always returns true. Content that isn't a blog comment or trackback scores 0 rather than
		/// being reported as unscoreable.
		/// </summary>
		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			// Set defaults
			score = 0;
			
			// Verify object is set
			if (!scoreableContent.SourceType.Equals(typeof(WeblogPost)) || scoreableContent.SourceObject == null)
				return true;
				
			// Verify object is of proper type
			WeblogPost post = scoreableContent.SourceObject as WeblogPost;
			if (post == null || (post.BlogPostType != BlogPostType.Comment && post.BlogPostType != BlogPostType.Trackback))
				return true;

			// Determine the points per duplicate item to assign
			int pointsPerDuplicate = GetIntValue("pointsperduplicate", defaultPointsPerDuplicate);
			// Determine how many recent posts to check...
			int commentsToCheckCount = GetIntValue("commentstocheckcount", defaultCommentsToCheckCount);
			// If we're not checking any...
			if (commentsToCheckCount == 0)
				return true;
		
			// Determine the duplicate count
			int duplicateCount = CountDuplicates(commentsToCheckCount, post);
			// Set the score
			score = duplicateCount * pointsPerDuplicate;
			
			// Return the result
			return true;
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] properties = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};

			properties[0].Properties.Add(new Property("pointsperduplicate",
					"Points per duplicate found", PropertyType.Int, 0, defaultPointsPerDuplicate.ToString()));

			properties[0].Properties.Add(new Property("commentstocheckcount",
					"Number of recent comments to check for duplicates", PropertyType.Int, 1, defaultCommentsToCheckCount.ToString()));

			return properties;
		}
		
		/// <summary>
		/// Only comments are fetched, not trackbacks, and only the newest page of them. If the post
		/// being scored is already stored in that section, it can match itself.
		/// </summary>
		private int CountDuplicates(int commentsToCheckCount, WeblogPost weblogPost)
		{
			// Set default
			int count = 0;

			// Get the last comments...
			BlogThreadQuery query = new BlogThreadQuery();
			query.SortBy = BlogThreadSortBy.DatePosted;
			query.SortOrder = SortOrder.Descending;
			query.SectionID = weblogPost.SectionID;
			query.BlogPostType = BlogPostType.Comment;
			query.FirstPageOnly = true;
			query.PageSize = commentsToCheckCount;
			ThreadSet posts = WeblogPosts.GetBlogThreads(query, false);

			// Loop through each...
			foreach (WeblogPost comment in posts.Threads)
			{
				// Test the bodies of the posts...
				if (weblogPost.Body == comment.Body)
				{
					// Test submitted user nams, title names, and trackback names...
					if ((weblogPost.HasSubmittedUserName == comment.HasSubmittedUserName)
						&& (weblogPost.HasTitleUrl == comment.HasTitleUrl)
						&& (weblogPost.SubmittedUserName == comment.SubmittedUserName)
						&& (weblogPost.TitleUrl == comment.TitleUrl))
					{
						// If we have matches, increment the count
						count++;
					}
				}
			}

			// Return the score
			return count;
		}
	}
}
