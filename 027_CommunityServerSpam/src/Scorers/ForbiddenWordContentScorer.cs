/*
 * Scores any scoreable content by counting matches of semicolon-separated forbidden terms in its
 * Content text and multiplying by a per-match point value. TryGetScore reads the two settings,
 * trims each term and hands it to CountBadWord, which compiles it as a case-insensitive regular
 * expression. The description texts come from a resource file, and TryGetScore returns true on
 * every path, with score 0 when no terms are configured.
 */
using System;
using System.Text.RegularExpressions;
using CommunityServer.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.Spam.Scorers
{
	/// <summary>
	/// Content scorer that checks content against a configured list of forbidden words.
	/// </summary>
	public class ForbiddenWordContentScorer : ConfigurableContentScorerBase
	{
		#region ContentScorer Implementation
		public override Guid ContentScorerId
		{
			get { return new Guid("236DDAA6-9C72-4b6e-9CCD-D9FADB4C92C1"); }
		}
		
		public override string ScorerName
		{
			get { return "Known Spam Terms"; }
		}

		public override string ScorerDescription
		{
			// Looked up by resource name in ControlPanelResources.xml rather than held as a
			// literal.
			get { return ResourceManager.GetString("spam_ForbiddenWordRule_Description", resourceFile); }
		}

		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			score = 0;
			int pointsPerWord = GetIntValue("pointsperword", defaultPointsPerWord);
			string forbiddenWords = GetStringValue("forbiddenwords", "");
			if(forbiddenWords == null) forbiddenWords = defaultForbiddenWords;

			// return if the list of words is empty
			if( forbiddenWords.Trim().Length <= 0) return true;
	
			// Break our forbidden word list into one word tokens.
			// This supports regular expression patterns as forbidden words.
			string[] forbiddenWordArray = forbiddenWords.Split(';');
			if( forbiddenWordArray != null && forbiddenWordArray.Length > 0 )
			{
				int totalCount = 0;
				foreach(string word in forbiddenWordArray)
				{
					// Blank entries, such as the one after a trailing semicolon, are skipped; for
					// "casino;pills" at 5 points, three casino matches and one pills match give 4
					// * 5 = 20.
					if(word.Trim().Length > 0)
						totalCount += CountBadWord(word.Trim(), scoreableContent.Content);
				}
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

            Property pointsPerWordProperty = new Property("pointsperword", "Points per word found", Valbeto.DynamicConfiguration.Components.PropertyType.Int, 0, defaultPointsPerWord.ToString());
            pointsPerWordProperty.DescriptionResourceName = "spam_ForbiddenWordRule_PointsPerWordDescription";
            pointsPerWordProperty.DescriptionResourceFile = resourceFile;
			groups[0].Properties.Add(pointsPerWordProperty);
			
            Property forbiddenWordsProperty = new Property("forbiddenwords", "Forbidden words", Valbeto.DynamicConfiguration.Components.PropertyType.String, 1, defaultForbiddenWords);
			forbiddenWordsProperty.ControlType = typeof(MultilineStringControl);
            forbiddenWordsProperty.DescriptionResourceFile = resourceFile;
            forbiddenWordsProperty.DescriptionResourceName = "spam_ForbiddenWordRule_ForbiddenWordsDescription";
			groups[0].Properties.Add(forbiddenWordsProperty);

			return groups;
		}

		#endregion

		#region Constants

		private static readonly string resourceFile = "ControlPanelResources.xml";
		/// <summary>
		/// Unlike the blog-only forbidden word scorer, matches here score 5 points each by default.
		/// </summary>
		private static readonly int defaultPointsPerWord = 5;
		private static readonly string defaultForbiddenWords = "";
		#endregion

		#region Private

		private int CountBadWord(string word, string content)
		{
			int nBadWordCount = 0;

			//if string is empty, ignore it and continue to the next word
			if(word.Trim().Length > 0)
			{
				// Count the number of triggers in the entry using regular expression syntax
				try
				{
					// A term that is not a valid pattern throws here; the catch logs a warning
					// naming the term and the term counts as 0, so one bad entry does not stop the
					// others.
					Regex regexBadWord = new Regex(word.Trim(), RegexOptions.IgnoreCase | RegexOptions.Compiled);
					nBadWordCount = regexBadWord.Matches(content).Count;
				}
				catch(Exception ex)
				{
					EventLogs.Warn("The following term could not be processed: " + word, "Spam Rules", 444, ex, CSContext.Current.SettingsID );
				}
			}

			return nBadWordCount;
		}
		#endregion
	}
}
