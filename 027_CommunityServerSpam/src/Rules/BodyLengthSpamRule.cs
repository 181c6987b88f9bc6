using System;
using System.Data;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Spam.Rules
{
	/// <summary>
	/// This rule will check a comment's body length.
	/// </summary>
	public class BodyLengthSpamRule : BlogSpamRule
	{
		/// <summary>
		/// The GUID to uniquely identify this rule.
		/// </summary>
		private static Guid ruleID = new Guid("843ACA49-6342-4997-A98C-F7A948B32111");
		private static int defaultPoints = 5;
		private static int defaultLength = 10;
		
		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] properties = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 0)
				};

			properties[0].Properties.Add(new Property("points",
				"Points for failure", PropertyType.Int, 0, defaultPoints.ToString()));
			
			properties[0].Properties.Add(new Property("length",
				"Minimum body length", PropertyType.Int, 1, defaultLength.ToString()));

			return properties;
		}
		
		/// <summary>
		/// A null body, or one shorter than the minimum after trimming, earns the failure points.
		/// For example, with length 10, "  hi there " trims to 8 characters and scores 5 by
		/// default.
		/// </summary>
		public override int CalculateSpamScore(WeblogPost post, CSPostEventArgs e)
		{
			int points = GetIntValue("points", defaultPoints);
			int length = GetIntValue("length", defaultLength);

			bool meetsRequirements = !(post.Body == null || post.Body.Trim().Length < length);

			return (!meetsRequirements ? points : 0);
		}
		
		/// <summary>
		/// The name of the rule.
		/// </summary>
		public override string Name
		{
			get { return "Comment Length Blog Spam Rule"; }
		}

		/// <summary>
		/// The rule's description.
		/// </summary>
		public override string Description
		{
			get { return "Requires comments meet a certain minimum length"; }
		}

		/// <summary>
		/// The rule's ID.
		/// </summary>
		public override Guid RuleID
		{
			get { return ruleID; }
		}
	}
}
