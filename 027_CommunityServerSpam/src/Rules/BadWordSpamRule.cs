/*
 * Scores a post by how often configured terms occur in it, beyond a free allowance. RatePost first
 * applies the base SpamRule exemptions. It then reads points, threshold and the
 * semicolon-separated term list from the rule's settings. Each non-blank term goes to
 * SpamRuleHelper.CountBadWord, which treats it as a case-insensitive regular expression over the
 * post's text fields. GetAvailablePropertyGroups declares the same three setting keys that
 * RatePost reads, so the two must stay in step.
 */
using System;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Spam.Rules;

namespace CommunityServer.Spam.Rules
{
	public class BadWordSpamRule : SpamRule
	{

		private static readonly Guid ruleID = new Guid("dbddf6c8-edc6-4b06-8f50-5cf15a3406e6");
		private static readonly string resourceFile = "ControlPanelResources.xml";

		static private int defaultPoints = 2;
		static private int defaultThreshold = 1;

		/// <summary>
		/// Each semicolon-separated entry is compiled as a case-insensitive regular expression
		/// rather than a literal word, so it matches anywhere in the text, including inside longer
		/// words.
		/// </summary>
		static private string defaultBadWords = "-online;4u;adipex;advicer;ambien;art works;baccarrat;blackjack;bllogspot;booker;byob;car-rental-;carisoprodol;cartwish;casino;chatroom;china;cialis;coolhu;credit-;cwas;cyclen;cyclobenzaprine;dating-;day-trading;debt-consolidation;download;drug;discreetordering;duty-free;dutyfree;edit1;equityloans;fioricet;flowers-;free;freenet;gambling;health-insurancedeals-;holdem;homeequityloans;homefinance;hotel-deals;hotele-site;hotelse-site;incest;insurance-quotesdeals-;insurancedeals-;jrcreations;levitra;loan;macinstruct;mortgage-4;mortgagequotes;online-gambling;onlinegambling-;ottawavalleyag;ownsthis;paxil;pen1s;penis;pharmacy;phentermine;poker;porn;poze;rental-car-;right-top;ripoffs;roulette;search-browse;sex;shemale;shoes;slot;soma;sysworkds;taboo;teen;texas;exampleperson;top-site;top-e-;tramadol;trim-spa;ultram;valeofglamorganconservatives;viagra;vioxx;xanax;zolus";

		public BadWordSpamRule()
		{

		}


		public override string Name
		{
			get
			{ 
       return ResourceManager.GetString("spam_WordCountRule_Name", resourceFile); ;
			}
		}

		public override string Description
		{
			get
			{
         return ResourceManager.GetString("spam_WordCountRule_Description", resourceFile);
			}
		}

		public override Guid RuleID
		{
			get
			{
				return ruleID;
			}
		}

		
		/// <summary>
		/// The keys "threshold", "points" and "badwords" must match the names read in RatePost, and
		/// the defaults passed here mirror the fallback constants RatePost uses.
		/// </summary>
		public override PropertyGroup[] GetAvailablePropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("spamOptions", "Spam Settings", 1) };

			Property thresholdProperty = new Property("threshold", "Threshold", PropertyType.Int, 1, defaultThreshold.ToString());
			thresholdProperty.DescriptionResourceName = "spam_WordCountRule_ThresholdDescription";
			thresholdProperty.DescriptionResourceFile = resourceFile;
			groups[0].Properties.Add(thresholdProperty);

			Property pointsProperty = new Property("points", "Points", PropertyType.Int, 0, defaultPoints.ToString());
			pointsProperty.DescriptionResourceFile = resourceFile;
			pointsProperty.DescriptionResourceName = "spam_WordCountRule_PointsDescription";
			groups[0].Properties.Add(pointsProperty);

			Property badwordsProperty = new Property("badwords", "Bad words", PropertyType.RegEx, 2, defaultBadWords);
			badwordsProperty.DescriptionResourceFile = resourceFile;
			badwordsProperty.DescriptionResourceName = "spam_WordCountRule_BadWordsDescription";
			badwordsProperty.ControlType = typeof(MultilineStringControl);
			groups[0].Properties.Add(badwordsProperty);

			return groups;
		}


		public override int RatePost(Post post, CSPostEventArgs e)
		{
			if(IsExemptFromSpamRating(post, e))
				return 0;
			
			int points = GetIntValue("points", defaultPoints);
			int threshold = GetIntValue("threshold", defaultThreshold);

			// Bad word check
			string badWords = GetStringValue("badwords", "");
			// Only a null setting falls back to the built-in list; an empty or blank value skips
			// the check and the rule scores 0.
			if(badWords == null)
				badWords = defaultBadWords;

			if(badWords.Trim().Length > 0)
			{
				string[] splitWords = badWords.Split(';');
				if(splitWords != null && splitWords.Length > 0)
				{
					// Matches are summed over all terms, so one term found three times counts the
					// same as three terms found once each.
					int count = 0;
					foreach(string text in splitWords)
					{
						if(text.Trim().Length > 0)
							count += SpamRuleHelper.CountBadWord(text.Trim(), post);
					}
					// With the defaults (threshold 1, points 2), four matches give 2 × (4 − 1) =
					// 6, while a single match stays within the allowance and scores 0.
					if(count > (threshold))
					{
						return points * (count - threshold);
					}
				}	
			}
			
			return 0;
		}
		
	}
}
