/*
 * Scores comments and trackbacks on weblog posts by counting matches of a configured list of
 * regular expressions, one per line, and multiplying by a per-match point value. Each expression
 * is trimmed, compiled case-insensitively and run against the body, subject and, when present, the
 * submitted user name, trackback name and title URL. Other content or an empty list leaves the
 * score at 0, and TryGetScore returns true on every path.
 */
using System;
using System.Text.RegularExpressions;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Spam.Scorers
{
	public class RegexBlogContentScorer : ConfigurableContentScorerBase
	{
		#region ContentScorer Implementation
		
		private static readonly Guid _contentScorerId =  new Guid("8D323828-0B96-4895-A62D-604C531C8CB1");
		/// <summary>
		/// Each match scores 5 points unless "points" is set; the empty default list means nothing
		/// is matched until expressions are configured.
		/// </summary>
		private static readonly int defaultPoints = 5;
		private static readonly string defaultRegexes = "";
		#endregion

		#region Propertys

		public override Guid ContentScorerId
		{
			get { return _contentScorerId; }
		}

		public override string ScorerName
		{
			get { return "Regex Blog Spam Rule"; }
		}

		public override string ScorerDescription
		{
			get	{ return "This rule will check for regex matches in the subject, body, username, trackback name, and title url if available."; }
		}
		#endregion  

		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			score = 0;

			// Don't run the rule if this isn't a weblog post.
			if(!scoreableContent.SourceType.Equals(typeof(WeblogPost)) || scoreableContent.SourceObject == null)
			{
				return true;
			}

			WeblogPost post = scoreableContent.SourceObject as WeblogPost;

			if(post == null || (post.BlogPostType != BlogPostType.Comment && post.BlogPostType != BlogPostType.TrackBack))
			{
				return true;
			}

			int pointsPerRegexMatch = GetIntValue("points", defaultPoints);
			string regexes = GetStringValue("regexes", "");
			if(regexes == null) regexes = defaultRegexes;

			// return if the list of expressions is empty
			if (regexes.Trim().Length <= 0) return true;
	
			// split by CR or CRLF respectively
			string[] regexesArray = regexes.Replace("\r\n", "\n").Split('\n');
			// The split above turns CRLF into LF first, so Windows line endings leave no carriage
			// return inside a pattern; a lone CR is not a line break here, so two expressions
			// separated only by CR stay one pattern.
			if ( regexesArray != null && regexesArray.Length > 0 )
			{
				int totalCount = 0;
				foreach (string regex in regexesArray)
				{
					if (regex.Trim().Length > 0)
					{
						try 
						{
							Regex regexIsSpam = new Regex(regex.Trim(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
							// Get the total count by checking each value individually so we don't dilute
							// the matches by combining into a single string.
							totalCount += regexIsSpam.Matches(post.Body).Count;
							totalCount += regexIsSpam.Matches(post.Subject).Count;
                            
							if(post.HasSubmittedUserName)
							{
								totalCount += regexIsSpam.Matches(post.SubmittedUserName).Count;
							}
			
							if(!Globals.IsNullorEmpty(post.TrackBackName))
							{
								totalCount += regexIsSpam.Matches(post.TrackBackName).Count;
							}
			
							if(post.HasTitleUrl)
							{
								totalCount += regexIsSpam.Matches(post.TitleUrl).Count;
							}
						}
						catch 
						{
							// Any exception while building or running an expression is logged with
							// its text; matches already added for that line stay in the total and
							// the remaining lines still run.
							EventLogs.Warn("The following regex could not be processed by a spam rule " + regex, "Spam Rules", 444, CSContext.Current.SettingsID );
						}
					}
				}
				// For two lines at the default 5 points, two matches of the first in the body and
				// one of the second in the title URL give 3 * 5 = 15.
				score = totalCount * pointsPerRegexMatch;
			}

			return true;
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
            PropertyGroup[] groups = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};

            groups[0].Properties.Add(new Property("points", "Points per expression found",  Valbeto.DynamicConfiguration.Components.PropertyType.Int, 0, defaultPoints.ToString()));

            Property regex = new Property("regexes", "List of regular expressions (one per line)", Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, defaultRegexes);
			regex.ControlType = typeof(MultilineStringControl);
            groups[0].Properties.Add(regex);
			return groups;
		}
	}

}
