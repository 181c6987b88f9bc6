using System;
using System.Data;
using System.Data.SqlClient;
using CommunityServer.Components;
using CommunityServer.Blogs.Components;
using CommunityServer.Spam.Rules;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Spam.Scorers
{
	/// <summary>
	/// This rule will verify that flooding from non-proxy IPs does not occur beyond threshold.  
	/// </summary>
	public class FloodFromIPBlogContentScorer : ConfigurableContentScorerBase
	{
		private static readonly Guid _contentScorerId = new Guid("11EAA278-8D53-49CD-BF86-D6D4E254C76B");
		private static readonly int defaultPoints = 5;
		private static readonly int defaultInterval = 60;
		private static readonly int defaultThreshold = 1;
		
		public override Guid ContentScorerId
		{
			get { return _contentScorerId; }
		}

		public override string ScorerName
		{
			get { return "Flood from IP Blog Spam Rule"; }
		}

		public override string ScorerDescription
		{
			get { return "This rule will verify that flooding from non-proxy IPs does not occur beyond threshold."; }
		}
		
		/// <summary>
		/// Always returns true. Content that isn't a blog comment or trackback, and any address on
		/// the IPAllow list, scores 0.
		/// </summary>
		public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
		{
			// Set defaults
			score = 0;
			
			// Verify object is set
			if (!scoreableContent.SourceType.Equals(typeof(WeblogPost)) || scoreableContent.SourceObject == null)
				return true;
				
			// Verify object is of proper type
			WeblogPost post = scoreableContent.SourceObject as WeblogPost;
			if (post == null || (post.BlogPostType != BlogPostType.Comment && post.BlogPostType != BlogPostType.Trackback))
				return true;
		
			// If it's an allowed IP, we're done
			if (IPAllow.Instance().IsAllowed(scoreableContent.AuthorIPAddress.ToString()))
				return true;

			// Determine points per post beyond threshold during duration
			int points = GetIntValue("points", defaultPoints);
			// Determine duration of flood interval
			int durationSeconds = GetIntValue("interval", defaultInterval);
			// Determine threshold for flood
			int threshold = GetIntValue("threshold", defaultThreshold);

			// Determine count of recent posts from this IP address
			int floodCount = GetPostCountFromIPAddress(scoreableContent.AuthorIPAddress.ToString(), durationSeconds);
			
			// If we have exceeded the threshold, bump the score
			if (floodCount > threshold)
				score = points * (floodCount - threshold);
			
			// Return results
			return true;
		}

		/// <summary>
		/// The stored procedure receives the interval in seconds and is scoped to the current
		/// site's SettingsID.
		/// </summary>
		private static int GetPostCountFromIPAddress(string ipAddress, int duration)
		{
			SqlParameter[] arParams = new SqlParameter[3];
			arParams[0] = SqlHelper.CreateParameter("@IPAddress", SqlDbType.NVarChar, 64, ipAddress);
			arParams[1] = SqlHelper.CreateParameter("@Duration", SqlDbType.Int, duration);
			arParams[2] = SqlHelper.CreateParameter("@SettingsID", SqlDbType.Int, CSContext.Current.SettingsID);

			// A direct cast, so a null or non-int scalar from the procedure would throw rather
			// than count as 0.
			int postCount = (int)SqlHelper.ExecuteScalar("spam_GetRecentPostCountFromIP", arParams);

			return postCount;
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] properties = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};

			Property thresholdProperty = new Property("threshold",
				"Threshold", PropertyType.Int, 2, defaultThreshold.ToString());
			thresholdProperty.DescriptionText = "Number of posts to allow during interval without scoring as spam";
			properties[0].Properties.Add(thresholdProperty);

			Property pointsProperty = new Property("points",
				"Points", PropertyType.Int, 0, defaultPoints.ToString());
			pointsProperty.DescriptionText = "Points per post beyond threshold during duration";
			properties[0].Properties.Add(pointsProperty);

			properties[0].Properties.Add(new Property("interval",
				"Flood Interval (in seconds)", PropertyType.Int, 1, defaultInterval.ToString()));

			return properties;
		}
	}
}
