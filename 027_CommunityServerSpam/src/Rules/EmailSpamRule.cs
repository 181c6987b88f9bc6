/*
 * Gives a fixed score to blog comments and trackbacks whose whole trimmed body matches a pattern,
 * by default a lone email-like token. Because it inherits BlogSpamRule, RatePost filters out all
 * other posts and only then calls CalculateSpamScore here.
 */
using System;
using System.Text.RegularExpressions;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Spam.Rules;

namespace CommunityServer.Spam.Rules
{
	public class EmailSpamRule : BlogSpamRule
	{
		public EmailSpamRule()
		{

		}

		private static readonly Guid ruleID = new Guid("4F6C0F60-614A-4BAA-A456-77ACF462B420");
		
		static private int defaultPoints = 5;
		static private string defaultPattern = @"^([\w,.])+\@([\w,.]+)$";

		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("spamOptions", "Spam Settings", 1) };

			groups[0].Properties.Add(new Property("points", "Points per Find", PropertyType.Int, 0, defaultPoints.ToString()));
				
			Property regexProperty = new Property("pattern", "Regex Pattern", PropertyType.RegEx, 1, defaultPattern);
			regexProperty.ControlType = typeof(MultilineStringControl);
			groups[0].Properties.Add(regexProperty);

			return groups;
		}

		
		public override int CalculateSpamScore(WeblogPost post, CSPostEventArgs e)
		{
			int points = GetIntValue("points", defaultPoints);

			string pattern = GetStringValue("pattern", "");
			// A null or empty saved pattern uses the default; a saved pattern that is not a valid
			// regular expression makes the Regex constructor throw.
			if(Globals.IsNullorEmpty(pattern))
				pattern = defaultPattern;

			Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

			if(post.Body != null && regex.IsMatch(post.Body.Trim()))
			{
				return points;
			}

			return 0;
		}

		public override String Name
		{
			get { return "Email Blog Spam Rule"; }
		}

		public override string Description
		{
			get { return "Scores posts with just an email in the body"; }
		}

		public override Guid RuleID
		{
			get { return ruleID; }
		}
	}
}
