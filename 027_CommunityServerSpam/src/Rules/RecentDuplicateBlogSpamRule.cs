using System;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Spam.Rules
{
	/// <summary>
	/// RecentDuplicateRule checks a Trackback or Comment againt any
	/// duplicates in recent comments based off of Weblog Username,
	/// Title Url, and Body values.  Duplicates to count and number
	/// of recent comments to search are configurable.
	/// </summary>
	public class RecentDuplicateBlogSpamRule : BlogSpamRule
	{
		public RecentDuplicateBlogSpamRule() : base() {}
	
		private static readonly int defaultPointsPerDuplicate = 5;
		private static readonly int defaultCommentsToCheckCount = 20;
		public override string Name
		{
			get { return "Recent Duplicate Blog Spam Rule"; }
		}

		public override string Description
		{
			get { return "This rule will check for duplicate username, body, trackback name, and title url in recent comments."; }
		}

		public override System.Guid RuleID
		{
			get { return new System.Guid("87A2A9F8-A24F-4469-B137-5CB18480A51B"); }
		}

		public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetAvailablePropertyGroups()
		{
            Valbeto.DynamicConfiguration.Components.PropertyGroup[] groups = new Valbeto.DynamicConfiguration.Components.PropertyGroup[]
				{
					new Valbeto.DynamicConfiguration.Components.PropertyGroup("spamOptions", "Spam Settings", 1)
				};

            groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("pointsperduplicate", "Points per duplicate found", Valbeto.DynamicConfiguration.Components.PropertyType.Int, 0, defaultPointsPerDuplicate.ToString()));
            groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("commentstocheckcount", "Number of recent comments to check for duplicates", Valbeto.DynamicConfiguration.Components.PropertyType.Int, 1, defaultCommentsToCheckCount.ToString()));
			
			return groups;
		}

		public override int CalculateSpamScore(CommunityServer.Blogs.Components.WeblogPost weblogPost, CommunityServer.Components.CSPostEventArgs e) 
		{
            int pointsPerDuplicate = GetIntValue("pointsperduplicate", defaultPointsPerDuplicate);
			int commentsToCheckCount = GetIntValue("commentstocheckcount", defaultCommentsToCheckCount);

			// A zero count turns the rule off without running the query.
			if( commentsToCheckCount == 0 )
				return 0;

			int entryDuplicateCount = CountDuplicates(commentsToCheckCount, weblogPost);

			// With 5 points per duplicate and 2 matching recent comments, the score is 10.
			return entryDuplicateCount * pointsPerDuplicate;
		}

		/// <summary>
		/// Only the newest commentsToCheckCount comments in the same section are compared, because
		/// the page size limits the query.
		/// </summary>
		private int CountDuplicates(int commentsToCheckCount, WeblogPost weblogPost)
		{
			int dupCount = 0;
			
			// Prepare the Query
			BlogThreadQuery threadQuery = new BlogThreadQuery();
				
			// We're searching recent posts so order by ID.
			threadQuery.SortBy = BlogThreadSortBy.ID;
			threadQuery.SortOrder = SortOrder.Descending;
			
			// Search in the Weblog Post's Section
			threadQuery.SectionID = weblogPost.SectionID;
			
			// Search for Comments
			threadQuery.BlogPostType = (BlogPostType.Comment);
			
			// Search only the first page since we're toggling rows per page
			threadQuery.FirstPageOnly = true;
			
			// Limit the results
			threadQuery.PageSize = commentsToCheckCount;
			
			// Get the results
			ThreadSet threadSet = WeblogPosts.GetBlogThreads( threadQuery, false );
			
			// Count the duplicates
			foreach(WeblogPost post in threadSet.Threads)
			{
				// A duplicate needs an equal body, equal presence flags, and equal user name and
				// title URL. Trackback name is not compared, despite the rule's description.
				if(	weblogPost.Body == post.Body &&
					weblogPost.HasSubmittedUserName == post.HasSubmittedUserName &&
					weblogPost.HasTitleUrl == post.HasTitleUrl &&
					!(weblogPost.SubmittedUserName != post.SubmittedUserName) &&		// These should be straight equals but there was an odd bug that required it this way.
					!(weblogPost.TitleUrl != post.TitleUrl)		// These should be straight equals but there was an odd bug that required it this way.
					)
					dupCount++;		
			}

			return dupCount;
		}
		
		public override PassCriteria PassCriteria
		{
			get{ return PassCriteria.SecondPass; }
		}
		
		public override StatusCriteria StatusCriteria
		{
			get{ return StatusCriteria.NotSpam; }
		}
	}
}
