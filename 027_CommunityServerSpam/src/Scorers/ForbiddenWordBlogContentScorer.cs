/*
 * Counts matches of a configured list of forbidden terms in comments and trackbacks on weblog
 * posts and multiplies the count by a per-match point value. Terms are separated by semicolons and
 * each is used as a case-insensitive regular expression against the body, subject and, when
 * present, the submitted user name, trackback name and title URL. Other content, or an empty term
 * list, leaves the score at 0. The two settings come from GetPropertyGroups under the keys read in
 * TryGetScore.
 */
using System;
using System.Text.RegularExpressions;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;

namespace CommunityServer.Spam.Scorers
{
	public class ForbiddenWordBlogContentScorer : ConfigurableContentScorerBase
	{
		#region Constants

		private System.Guid _contentScorerId = new System.Guid("67215DF5-74D7-4728-9AB9-3610270E46E9");
		/// <summary>
		/// With the default of 0 points, every match count scores 0 until a point value is
		/// configured.
		/// </summary>
		private static readonly int defaultPointsPerWord = 0;
		private static readonly string defaultForbiddenWords = "";
		#endregion

		#region IContentScorer Implementation


		public override Guid ContentScorerId
		{
			get { return _contentScorerId; }
		}

		public override string ScorerName
		{
			get { return "Forbidden Word Blog Spam"; }
		}

		public override string ScorerDescription
		{
			get { return "This rule will check the subject, body, username, trackback name, and title url if available."; }
		}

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

			int pointsPerWord = GetIntValue("pointsperword", defaultPointsPerWord);
			string forbiddenWords = GetStringValue("forbiddenwords", "");
			if(forbiddenWords == null) forbiddenWords = defaultForbiddenWords;

			// return if the list of words is empty
			if (forbiddenWords.Trim().Length <= 0) return true;

			// split the single string into an array
			string[] forbiddenWordArray = forbiddenWords.Split(';');
			if ( forbiddenWordArray != null && forbiddenWordArray.Length > 0 )
			{
				int totalCount = 0;
				foreach(string word in forbiddenWordArray)
				{
					// Emptiness is judged on the trimmed entry, but the pattern below is built
					// from the entry as written, so spaces around a term next to a semicolon
					// become part of the pattern.
					if(word.Trim().Length == 0)
						continue;

					Regex regexBadWord = new Regex(word, RegexOptions.IgnoreCase | RegexOptions.Compiled);

					totalCount += regexBadWord.Matches(post.Body).Count;
					totalCount += regexBadWord.Matches(post.Subject).Count;
                            
					if(post.HasSubmittedUserName)
					{
						totalCount += regexBadWord.Matches(post.SubmittedUserName).Count;
					}
	
					if(!Globals.IsNullorEmpty(post.TrackBackName))
					{
						totalCount += regexBadWord.Matches(post.TrackBackName).Count;
					}
	
					if(post.HasTitleUrl)
					{
						totalCount += regexBadWord.Matches(post.TitleUrl).Count;
					}
				}
				// For terms "pill;loan" at 3 points, two matches of pill in the body and one of
				// loan in the subject give 3 * 3 = 9.
				score = totalCount * pointsPerWord;
			}

			return true;
		}
	
		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};
			
			groups[0].Properties.Add(new Property("pointsperword", "Points per word found",  Valbeto.DynamicConfiguration.Components.PropertyType.Int, 0, defaultPointsPerWord.ToString()));
			Property forbiddenWordsProperty = new Property("forbiddenwords", "List of forbidden words",  Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, defaultForbiddenWords);
			// A multi-line editor is used although entries are split on semicolons, not on line
			// breaks.
			forbiddenWordsProperty.ControlType = typeof(MultilineStringControl);
			groups[0].Properties.Add(forbiddenWordsProperty);
			return groups;
		}

		#endregion
	}
}
