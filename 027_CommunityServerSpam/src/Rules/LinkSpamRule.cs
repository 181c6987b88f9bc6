using System;
using CommunityServer;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Spam.Rules
{
	/// <summary>
	/// This rule will check the number of links in a post and calculate a spam score.
	/// </summary>
	public class LinkSpamRule : SpamRule
	{
		/// <summary>
		/// This rule's ID.
		/// </summary>
		private static readonly Guid ruleID = new Guid("aae386e9-511f-45ba-b5ca-c029ebd2dfe4");
		
		//This is the resource file this rule will use, so that controls can find their resources.  
		private static readonly string resourceFile = "ControlPanelResources.xml";

		private static readonly int defaultPoints = 2;
		private static readonly int defaultThreshold = 0;
		
		/// <summary>
		/// The rule's name.
		/// </summary>
		public override string Name
		{
			get { return CommunityServer.Components.ResourceManager.GetString("spam_LinkRule_Name", resourceFile); }
		}

		/// <summary>
		/// The rule's description.
		/// </summary>
		public override string Description
		{
			get { return CommunityServer.Components.ResourceManager.GetString("spam_LinkRule_Description", resourceFile); }
		}

		/// <summary>
		/// The rule's ID.
		/// </summary>
		public override Guid RuleID
		{
			get { return ruleID; }
		}

		/// <summary>
		/// Rule configuration settings.
		/// </summary>
		/// <returns>PropertyGroup[]</returns>
		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] properties = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};

			properties[0].Properties.Add(new Property("points",
					ResourceManager.GetString("spam_LinkRule_PointsDescription", resourceFile), PropertyType.Int, 0, defaultPoints.ToString()));

			properties[0].Properties.Add(new Property("threshold",
					ResourceManager.GetString("spam_LinkRule_ThresholdDescription", resourceFile), PropertyType.Int, 1, defaultThreshold.ToString()));

			return properties;
		}

		/// <summary>
		/// Rates the post.
		/// </summary>
		/// <param name="post">The post.</param>
		/// <param name="e">The e.</param>
		/// <returns></returns>
		public override int RatePost(CommunityServer.Components.Post post, CommunityServer.Components.CSPostEventArgs e)
		{
			if (IsExemptFromSpamRating(post, e))
				return 0;

			int points = GetIntValue("points", defaultPoints);
			int threshold = GetIntValue("threshold", defaultThreshold);

			// A null or empty body scores 0 without counting links.
			if (!Globals.IsNullorEmpty(post.Body))
			{
				int links = SpamRuleHelper.CountLinks(post.Body);
				// Only links above the threshold are scored. For example, threshold 0, 3 links and
				// 2 points gives 6.
				if (links > threshold)
					return points * (links - threshold);
			}
			return 0;
		}
	}
}
