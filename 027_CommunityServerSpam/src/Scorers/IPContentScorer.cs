/*
 * Penalises content whose author IP address has posted more than a threshold allows within a
 * recent window. TryGetScore first skips addresses on the exclude list. It then asks the
 * spam_GetRecentPostCountFromIP procedure how many posts that address made within the configured
 * duration for the current site settings, and adds one for the content being scored. Points are
 * charged for each post above the threshold, and the method always returns true, leaving score at
 * 0 when nothing applies.
 */
using System;
using CommunityServer.Components;
using CommunityServer.Spam.Rules;
using CommunityServer.Configuration;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.DynamicConfiguration.Controls;

namespace CommunityServer.Spam.Scorers
{
	public class IPContentScorer : ConfigurableContentScorerBase
	{
		readonly static private Guid _contentScorerId = new Guid("5a104673-0745-435f-952c-fD18cd9f288c");
		private static readonly string resourceFile = "ControlPanelResources.xml";

		static private int defaultPoints = 5;
		static private int defaultThreshold = 1;
		static private int defaultDuration = 60;
		/// <summary>
		/// Semicolon-separated addresses, each compared as an exact string with the author
		/// address's ToString form.
		/// </summary>
		static private string defaultExclude = "000.000.000.000;127.0.0.1";

		public override Guid ContentScorerId
		{
			get{ return _contentScorerId; }
		}

		public override string ScorerName
		{
      get { return ResourceManager.GetString("spam_IPRule_Name", resourceFile); }
		}

		public override string ScorerDescription
		{
      get { return ResourceManager.GetString("spam_IPRule_Description", resourceFile); }
		}

		
		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			score = 0;				// default to not spam
			// get excluded IP addresses, exclude them
			string exclude = GetStringValue("exclude", "");
			if (exclude == null)
				exclude = defaultExclude;

			foreach (string item in exclude.Split(';'))
			{
				if (scoreableContent.AuthorIPAddress.ToString() == item)
					return true;
			}

			// get settings
			int intPoints = GetIntValue("points", defaultPoints);
			int intThreshold = GetIntValue("threshold", defaultThreshold);
			int intDuration = GetIntValue("duration", defaultDuration);

			// get count
			int cnt = GetCountFromIPAddress(scoreableContent.AuthorIPAddress.ToString(), intDuration) + 1;
			// cnt includes the current post: with the defaults (threshold 1, points 5), an address
			// with 2 earlier posts gives cnt 3 and a score of 5 × (3 − 1) = 10, while a first post
			// gives cnt 1 and scores 0.
			if (cnt > intThreshold)
			{
				score = intPoints*(cnt - intThreshold);
			}

			return true;
		}

		/// <summary>
		/// The keys "threshold", "points", "duration" and "exclude" must match the names read in
		/// TryGetScore.
		/// </summary>
		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[] { new PropertyGroup("spamOptions", "Spam Settings", 1) };

			Property thresholdProperty = new Property("threshold", "Threshold", PropertyType.Int, 1, defaultThreshold.ToString());
			thresholdProperty.DescriptionResourceName = "spam_IPRule_ThresholdDescription";
			thresholdProperty.DescriptionResourceFile = resourceFile;
			groups[0].Properties.Add(thresholdProperty);

			Property pointsProperty = new Property("points", "Points", PropertyType.Int, 0, defaultPoints.ToString());
			pointsProperty.DescriptionResourceFile = resourceFile;
			pointsProperty.DescriptionResourceName = "spam_IPRule_PointsDescription";
			groups[0].Properties.Add(pointsProperty);

			Property durationProperty = new Property("duration", "Duration", PropertyType.Int, 2, defaultDuration.ToString());
			durationProperty.DescriptionResourceName = "spam_IPRule_DurationDescription";
			durationProperty.DescriptionResourceFile = resourceFile;
			groups[0].Properties.Add(durationProperty);

			Property excludeProperty = new Property("exclude", "IP Addresses", PropertyType.RegEx, 0, defaultExclude);
			excludeProperty.DescriptionResourceName = "spam_IPRule_ExcludeDescription";
			excludeProperty.DescriptionResourceFile = resourceFile;
			excludeProperty.ControlType = typeof(MultilineStringControl);
			groups[0].Properties.Add(excludeProperty);

			return groups;
		}

		/// <summary>
		/// Runs the same stored procedure with the same parameters as
		/// SpamRuleHelper.GetPostCountFromIPAddress; the cast needs the procedure to return an
		/// integer scalar.
		/// </summary>
		static private int GetCountFromIPAddress(string ipAddress, int duration)
		{
			System.Data.SqlClient.SqlParameter[] parameters = new System.Data.SqlClient.SqlParameter[]
				{
					SqlHelper.CreateParameter("@IPAddress", System.Data.SqlDbType.NVarChar, 64, ipAddress),
					SqlHelper.CreateParameter("@Duration", System.Data.SqlDbType.Int, duration),
					SqlHelper.CreateParameter("@SettingsID", System.Data.SqlDbType.Int, CSContext.Current.SettingsID)
				};

			int count = (int)SqlHelper.ExecuteScalar("spam_GetRecentPostCountFromIP", parameters);
			return count;
		}
	}
}
