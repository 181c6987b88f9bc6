using System;
using System.Text.RegularExpressions;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.Spam.Rules
{
	/// <summary>
	/// This rule will apply one or more regular expressions to the post data and score the post based upon the number of matches found.
	/// </summary>
	public class RegexSpamRule : BlogSpamRule
	{
		private static readonly int defaultPoints = 5;
		private static readonly string defaultRegexes = String.Empty;

		public RegexSpamRule()
		{

		}
		
		public override string Name
		{
			get { return "Regex Blog Spam Rule"; }
		}
		
		public override string Description
		{
			get { return "This rule will check for regex matches in the subject, body, username, trackback name, and title url if available."; }
		}
		
		public override Guid RuleID
		{
			get { return new Guid("8D323828-0B96-4895-A62D-604C531C8CB1"); }
		}

		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] properties = new PropertyGroup[]
			{
				new PropertyGroup("spamOptions", "Spam Settings", 1)
			};
			
			properties[0].Properties.Add(new Property("points",
			                                          "Points per expression found", PropertyType.Int, 0, defaultPoints.ToString()));

			Property p = new Property("regexes",
			                     "List of regular expressions (one per line)", PropertyType.LargeString, 1, defaultRegexes);
			p.ControlType = typeof(MultilineStringControl);
			properties[0].Properties.Add(p);
			
			return properties;
		}

		public override int CalculateSpamScore(WeblogPost weblogPost, CSPostEventArgs e)
		{
			int points = GetIntValue("points", defaultPoints);

			//Get the string containing a list of one regex per line.
			string regexes = GetStringValue("regexes", "");

			// A null setting falls back to the default, which is empty, so no regexes means a
			// score of 0.
			if (regexes == null)
				regexes = defaultRegexes;

			//if there was no list of regexes, exit early.
			if (regexes.Trim().Length <= 0)
				return 0;

			//normalize the \r\n returns/line feeds to just \n.
			regexes = regexes.Replace("\r\n", "\n");

			//split the list of regexes into an array
			string[] regexArray = regexes.Split('\n');

			//If the array has at least one entry...
			if (regexArray != null && regexArray.Length > 0)
			{
				//Count of matches found in the content
				int regexCounter = 0;
				
				//Loop through array of regular expressions
				foreach (string regex in regexArray)
				{
					// Blank lines are skipped, so trailing newlines in the setting add no empty
					// pattern.
					if (regex.Trim().Length > 0)
					{
						// Any failure in a pattern, whether it won't parse or a field is null,
						// logs a warning and skips the rest of that pattern. Matches already
						// counted for that pattern before the failure are kept.
						try
						{						
							//Build a Regex object for this regex in the list
							Regex r = new Regex(regex.Trim(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
							
							//Apply the regex to the various strings in the post...
							regexCounter += r.Matches(weblogPost.Body).Count;
							regexCounter += r.Matches(weblogPost.Subject).Count;
							
							if (weblogPost.HasSubmittedUserName)
								regexCounter += r.Matches(weblogPost.SubmittedUserName).Count;
							
							if (!Globals.IsNullorEmpty(weblogPost.TrackBackName))
								regexCounter += r.Matches(weblogPost.TrackBackName).Count;
							
							if (weblogPost.HasTitleUrl)
								regexCounter += r.Matches(weblogPost.TitleUrl).Count;
						}
						catch
						{
							//Normally, if one regular expression parse fails, just skip that one and go to the next.
							//However, for the sake of the admin knowing something is wrong, write to the event log.
							EventLogs.Warn("The following regex could not be processed by a spam rule " + regex, "Spam Rules", 444, CSContext.Current.SettingsID);
						}							
					}
				}

				// Every match counts, not every pattern, so one pattern matching three times with
				// 5 points gives 15.
				return regexCounter * points;
			}
			
			return 0;
		}
	}
}
