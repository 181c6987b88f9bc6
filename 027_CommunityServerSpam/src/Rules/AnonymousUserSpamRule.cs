/*
 * Scores a post by who is posting: anonymous users add points, registered users subtract points,
 * and administrators or users with moderate permission on the post's section subtract more. The
 * three point values are configurable integer properties that RatePost reads back, passing the
 * static defaults to GetIntValue.
 */
using System;
using CommunityServer;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using CommunityServer.Blogs.Components;

namespace CommunityServer.Spam.Rules
{
	public class AnonymousUserSpamRule : BlogSpamRule
	{
		/// <summary>
		/// The GUID to uniquely identify this rule.
		/// </summary>
		private static Guid ruleID = new Guid("583CDCE6-61EA-4500-83FC-E2D5C598B8EE");
		/// <summary>
		/// Defaults are signed: a positive value pushes a post toward spam, a negative one pulls it
		/// away.
		/// </summary>
		private static readonly int defaultPointsAnonymous = 1;
		private static readonly int defaultPointsRegistered = -5;
		private static readonly int defaultPointsAdmin = -25;

		public AnonymousUserSpamRule()
		{
		}
		
		public override string Name
		{
			get { return "Anonymous User Blog Spam Rule"; }
		}
		
		public override string Description
		{
			get { return "Adds points based on whether poster is anonymous or a registered user."; }
		}
		
		public override Guid RuleID
		{
			get { return ruleID; }
		}
		
		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] properties = new PropertyGroup[]
			{
				new PropertyGroup("spamOptions", "Spam Settings", 1)
			};
	
			// These keys must match the names RatePost passes to GetIntValue.
			properties[0].Properties.Add(new Property("pointsAnonymous",
				                                          "Points to add for anonymous posters", PropertyType.Int, 0, defaultPointsAnonymous.ToString()));
			
			properties[0].Properties.Add(new Property("pointsRegistered",
				                                          "Points to add for registered users", PropertyType.Int, 1, defaultPointsRegistered.ToString()));
			
			properties[0].Properties.Add(new Property("pointsAdmin",
				                                          "Points to add for admins or owners", PropertyType.Int, 2, defaultPointsAdmin.ToString()));
			
			return properties;
		}
		
		public override int RatePost(CommunityServer.Components.Post post, CommunityServer.Components.CSPostEventArgs e)
		{
			if (post == null || IsExemptFromSpamRating(post, e))
				return 0;
			
			int pointsAnonymous = GetIntValue("pointsAnonymous", defaultPointsAnonymous);
			int pointsRegistered = GetIntValue("pointsRegistered", defaultPointsRegistered);
			int pointsAdmin = GetIntValue("pointsAdmin", defaultPointsAdmin);
			int points = 0;

			CSContext context = CSContext.Current;
			// With no current context or user, neither branch runs and the score stays 0.
			if (context != null && context.User != null)
			{
				if (context.User.IsAnonymous)
				{
					points += pointsAnonymous;
				}
				else
				{
					// Admin points are added on top of the registered points, so with the defaults
					// an administrator scores -5 + -25 = -30.
					points += pointsRegistered;
					// Administrators skip the permission check, so the admin points are added at
					// most once.
					if (context.User.IsAdministrator)
						points += pointsAdmin;
					else if (Permissions.ValidatePermissions(post.Section, Permission.Moderate, context.User))
						points += pointsAdmin;
				}
			}
			
			return points;
		}
	}
}
