using System;
using CommunityServer;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.Spam.Rules
{
	/// <summary>
	/// This rule will verify that flooding from non-proxy IPs does not occur beyond threshold.  
	/// </summary>
	public class IPSpamRule : SpamRule
	{
		/// <summary>
		/// This rule's ID.
		/// </summary>
		private static readonly Guid ruleID = new Guid("5a104673-0745-435f-952c-fD18cd9f288c");
		
		//This is the resource file this rule will use, so that controls can find their resources.  
		private static readonly string resourceFile = "ControlPanelResources.xml";

		private static readonly int defaultPoints = 5;
		private static readonly int defaultThreshold = 1;
		private static readonly int defaultDuration = 60;
		
		private static readonly string defaultExclude = "000.000.000.000;127.0.0.1";
		
		/// <summary>
		/// The rule's name.
		/// </summary>
		public override string Name
		{
			get { return CommunityServer.Components.ResourceManager.GetString("spam_IPRule_Name", resourceFile); }
		}

		/// <summary>
		/// The rule's description.
		/// </summary>
		public override string Description
		{
			get { return CommunityServer.Components.ResourceManager.GetString("spam_IPRule_Description", resourceFile); }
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

			Property threshold = new Property("threshold",
					"Threshold", PropertyType.Int, 1, defaultThreshold.ToString());
			threshold.DescriptionResourceName = "spam_IPRule_ThresholdDescription";
			threshold.DescriptionResourceFile = resourceFile;
			properties[0].Properties.Add(threshold);

			Property points = new Property("points",
					"Points", PropertyType.Int, 0, defaultPoints.ToString());
			points.DescriptionResourceFile = resourceFile;
			points.DescriptionResourceName = "spam_IPRule_PointsDescription";
			properties[0].Properties.Add(points);
			
			Property duration = new Property("duration",
					"Duration", PropertyType.Int, 2, defaultDuration.ToString());
			duration.DescriptionResourceName = "spam_IPRule_DurationDescription";
			duration.DescriptionResourceFile = resourceFile;
			properties[0].Properties.Add(duration);

			Property excludeList = new Property("exclude",
					"IP Addresses", PropertyType.LargeString, 0, defaultExclude);
			excludeList.DescriptionResourceName = "spam_IPRule_ExcludeDescription";
			excludeList.DescriptionResourceFile = resourceFile;
			excludeList.ControlType = typeof (MultilineStringControl);
			properties[0].Properties.Add(excludeList);

			return properties;
		}

		/// <summary>
		/// Scores a post according to the IP address configuration.
		/// </summary>
		/// <param name="post">The post.</param>
		/// <param name="e">The e.</param>
		/// <returns>int spam score</returns>
		public override int RatePost(CommunityServer.Components.Post post, CommunityServer.Components.CSPostEventArgs e)
		{
			if (IsExemptFromSpamRating(post, e))
				return 0;
			
			string excludeList = GetStringValue("exclude", "");

			if (excludeList == null)
				excludeList = defaultExclude;
			
			// Exclusions are exact string matches, separated by ';'. An address with different
			// formatting or surrounding spaces will not match.
			string[] excludedIPs = excludeList.Split(';');
			foreach (string excludedIP in excludedIPs)
				if (post.UserHostAddress == excludedIP)
					return 0;
	
			int points = GetIntValue("points", defaultPoints);
			int threshold = GetIntValue("threshold", defaultThreshold);
			int durationSeconds = GetIntValue("duration", defaultDuration);

			// The +1 counts the current post, which the stored count presumably doesn't include.
			// For example, 2 stored posts with threshold 1 gives 3 − 1 = 2 × 5 = 10.
			int floodCount = SpamRuleHelper.GetPostCountFromIPAddress(post.UserHostAddress, durationSeconds) + 1;
			if (floodCount > threshold)
				return points * (floodCount - threshold);

			return 0;
		}
	}
}
