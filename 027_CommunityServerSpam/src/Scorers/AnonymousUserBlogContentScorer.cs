/*
 * Scores comments and trackbacks on weblog posts by who wrote them: anonymous authors add points,
 * registered ones subtract, and administrators or users with moderate permission on the post's
 * section subtract more. Any other content is skipped with a score of 0, and TryGetScore returns
 * true on every path. The three point values are configurable through GetPropertyGroups under the
 * same keys that TryGetScore reads.
 */
using System;

using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Spam.Scorers
{
	public class AnonymousUserBlogContentScorer : ConfigurableContentScorerBase
	{
		#region Constants

		private System.Guid _contentScorerId = new System.Guid("583CDCE6-61EA-4500-83FC-E2D5C598B8EE");
		private static readonly int defaultPointsAnonymous = 1;
		private static readonly int defaultPointsRegistered = -5;
		/// <summary>
		/// Negative defaults lower the total score for known authors.
		/// </summary>
		private static readonly int defaultPointsAdmin = -25;

		#endregion  

		#region ContentScorer Implementation

		public override Guid ContentScorerId
		{
			get { return _contentScorerId; }
		}

		public override string ScorerName
		{
			get { return "Anonymous User Blog Spam Rule"; }
		}

		public override string ScorerDescription
		{
			get	{ return "Adds points based on whether poster is anonymous or a registered user.  Only runs on weblog comments or trackbacks."; }
		}


		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			score = 0;
			// Don't run the rule if this isn't a weblog post.
			if(!scoreableContent.SourceType.Equals(typeof(WeblogPost)) || (scoreableContent.SourceObject == null))
			{
				return true;
			}

			WeblogPost post = scoreableContent.SourceObject as WeblogPost;

			if(post == null || (post.BlogPostType != BlogPostType.Comment && post.BlogPostType != BlogPostType.TrackBack))
			{
				return true;
			}

			// These keys must match the names defined in GetPropertyGroups.
			int pointsAnonymous = GetIntValue("pointsAnonymous", defaultPointsAnonymous);
			int pointsRegistered = GetIntValue("pointsRegistered", defaultPointsRegistered);
			int pointsAdmin = GetIntValue("pointsAdmin", defaultPointsAdmin);

			int totalPoints = 0;

            // IsAnonymous alone picks the branch; with the defaults an anonymous author scores 1.
            if (scoreableContent.Author.IsAnonymous)
            {
                totalPoints += pointsAnonymous;
            }
            else
            {
                // Registered authors always get pointsRegistered; the admin or moderator amount is
                // added on top at most once, so with the defaults an administrator scores -5 + -25
                // = -30 and a plain registered user -5.
                totalPoints += pointsRegistered;
                if (scoreableContent.Author.IsAdministrator)
                    totalPoints += pointsAdmin;
                else if (Permissions.ValidatePermissions(post.Section, Permission.Moderate, scoreableContent.Author))
                    totalPoints += pointsAdmin;
            }            
            
            score = totalPoints;

			return true;
		}


		public override PropertyGroup[] GetPropertyGroups()
		{
            PropertyGroup[] groups = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};

            groups[0].Properties.Add(new Property("pointsAnonymous", "Points to add for anonymous posters", PropertyType.Int, 0, defaultPointsAnonymous.ToString()));
            groups[0].Properties.Add(new Property("pointsRegistered", "Points to add for registered users", PropertyType.Int, 1, defaultPointsRegistered.ToString()));
            groups[0].Properties.Add(new Property("pointsAdmin", "Points to add for admins or owners", PropertyType.Int, 2, defaultPointsAdmin.ToString()));
            return groups;			
		}

		#endregion
	}
}
