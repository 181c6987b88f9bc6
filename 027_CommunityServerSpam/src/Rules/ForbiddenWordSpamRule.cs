/*
 * Scores a post with a fixed number of points for every match of any configured term, with no
 * allowance. RatePost applies the base SpamRule exemptions and splits the "forbiddenwords" setting
 * on ';'. It then sums SpamRuleHelper.CountBadWord over each non-blank entry, so every entry acts
 * as a case-insensitive regular expression.
 */
using System;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using CommunityServer.Components;
using CommunityServer.Spam.Rules;

namespace CommunityServer.Spam.Rules
{
	public class ForbiddenWordSpamRule : SpamRule
	{
		private static readonly Guid ruleID = new Guid("3bef40fa-8c72-442c-9e40-194b4c129e17");
		private static readonly string resourceFile = "ControlPanelResources.xml";

		static private int defaultPointsPerWord = 5;
		/// <summary>
		/// The list is empty by default, so the rule scores 0 until terms are saved.
		/// </summary>
		static private string defaultForbiddenWords = "";
		public ForbiddenWordSpamRule()
		{
		}

		public override string Name
		{
			get
			{
				return "Known Spam Terms"; 
			}
		}

		public override string Description
		{
			get
			{
        return ResourceManager.GetString("spam_ForbiddenWordRule_Description", resourceFile);
			}
		}

		public override Guid RuleID
		{
			get
			{
				return ruleID;
			}
		}

		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("spamOptions", "Spam Settings", 1) };

			// The keys "pointsperword" and "forbiddenwords" must match the names read in RatePost.
			Property pointsPerWordProperty = new Property("pointsperword", "Points per word found", PropertyType.Int, 0, defaultPointsPerWord.ToString());
			pointsPerWordProperty.DescriptionResourceName = "spam_ForbiddenWordRule_PointsPerWordDescription";
			pointsPerWordProperty.DescriptionResourceFile = resourceFile;
			groups[0].Properties.Add(pointsPerWordProperty);


			Property forbiddenWordsProperty = new Property("forbiddenwords", "Forbidden words", PropertyType.RegEx, 1, defaultForbiddenWords);
			forbiddenWordsProperty.ControlType = typeof(MultilineStringControl);
			forbiddenWordsProperty.DescriptionResourceFile = resourceFile;
			forbiddenWordsProperty.DescriptionResourceName = "spam_ForbiddenWordRule_ForbiddenWordsDescription";
			groups[0].Properties.Add(forbiddenWordsProperty);

			return groups;
		}
		
		public override int RatePost(Post post, CSPostEventArgs e)
		{
			if(IsExemptFromSpamRating(post, e))
				return 0;

			int pointsPerWord = GetIntValue("pointsperword", defaultPointsPerWord);

			// Bad word check
			string forbiddenWords = GetStringValue("forbiddenwords", "");
			// Only null falls back to the default, and since the default is empty too, any blank
			// list ends at the final return 0.
			if(forbiddenWords == null)
				forbiddenWords = defaultForbiddenWords;

			if(forbiddenWords.Trim().Length > 0)
			{
				string[] splitWords = forbiddenWords.Split(';');
				if(splitWords != null && splitWords.Length > 0)
				{
					int count = 0;
					foreach(string text in splitWords)
					{
						if(text.Trim().Length > 0)
							count += SpamRuleHelper.CountBadWord(text.Trim(), post);
					}
					// Every match counts: with 5 points per word, a term found twice in the body
					// and once in the subject gives 3 × 5 = 15.
					return count * pointsPerWord;
				}	
			}
			
			return 0;
		}
	}
}
