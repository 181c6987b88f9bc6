/*
 * Scores blog posts by how many posts the same IP address made within a recent interval, adding
 * points only for posts beyond a threshold. Addresses listed by IPAllow are skipped outright. The
 * three settings are exposed through GetAvailablePropertyGroups and read back by key in
 * CalculateSpamScore, and the post count comes from SpamRuleHelper.
 */
namespace CommunityServer.Spam.Rules
{
	/// <summary>
	/// This rule check for flooding from non-proxy IP addresses.
	/// </summary>
	public class FloodFromIPBlogSpamRule : BlogSpamRule
	{
		public FloodFromIPBlogSpamRule() : base() {}

        /// <summary>
        /// Fallbacks for the configurable keys "points", "interval" (in seconds) and "threshold";
        /// they also fill the default values shown in the settings group.
        /// </summary>
        private static readonly int defaultPoints = 5;
		private static readonly int defaultInterval = 60;
        private static readonly int defaultThreshold = 1;
		public override string Name
		{
			get { return "Flood from IP Blog Spam Rule"; }
		}

		public override string Description
		{
			get { return "This rule will verify that flooding from non-proxy IPs does not occur beyond threshold."; }
		}


		/// <summary>
		/// This is the unique key for the rule.
		/// </summary>
		public override System.Guid RuleID
		{
			get { return new System.Guid("11EAA278-8D53-49CD-BF86-D6D4E254C76B"); }
		}

		public override Valbeto.DynamicConfiguration.Components.PropertyGroup[] GetAvailablePropertyGroups()
		{
            Valbeto.DynamicConfiguration.Components.PropertyGroup[] groups = new Valbeto.DynamicConfiguration.Components.PropertyGroup[]
                {
                    new Valbeto.DynamicConfiguration.Components.PropertyGroup("spamOptions", "Spam Settings", 1)
                };

            // The key strings here must match those read in CalculateSpamScore, or stored values
            // for them are never picked up.
            Valbeto.DynamicConfiguration.Components.Property threshold = new Valbeto.DynamicConfiguration.Components.Property("threshold", "Threshold", Valbeto.DynamicConfiguration.Components.PropertyType.Int, 2, defaultThreshold.ToString());
            threshold.DescriptionText = "Number of posts to allow during interval without scoring as spam";
            groups[0].Properties.Add(threshold);
			
            Valbeto.DynamicConfiguration.Components.Property pointsPerPost = new Valbeto.DynamicConfiguration.Components.Property("points", "Points", Valbeto.DynamicConfiguration.Components.PropertyType.Int, 0, defaultPoints.ToString());
            pointsPerPost.DescriptionText = "Points per post beyond threshold during duration";
            groups[0].Properties.Add(pointsPerPost);
            groups[0].Properties.Add(new Valbeto.DynamicConfiguration.Components.Property("interval", "Flood Interval (in seconds)", Valbeto.DynamicConfiguration.Components.PropertyType.Int, 1, defaultInterval.ToString()));
			
			return groups;
		}

		public override int CalculateSpamScore(CommunityServer.Blogs.Components.WeblogPost weblogPost, CommunityServer.Components.CSPostEventArgs e) 
		{
			// An allowed address scores 0 before any setting is read or any post count is queried.
			if(IPAllow.Instance().IsAllowed(weblogPost.UserHostAddress))
				return 0;

            int points = GetIntValue("points", defaultPoints);
            int seconds = GetIntValue("interval", defaultInterval);
            int posts = GetIntValue("threshold", defaultThreshold);
            int postCount = SpamRuleHelper.GetPostCountFromIPAddress(weblogPost.UserHostAddress, seconds);

            // Only posts above the threshold are charged: with threshold 1, points 5 and 4 posts
            // counted in the interval, the score is 5 * (4 - 1) = 15; at or below the threshold it
            // is 0.
            if (postCount > posts)
                return points * (postCount - posts);
			
			return 0;
		}
		
		public override PassCriteria PassCriteria
		{
			get{ return PassCriteria.SecondPass; }
		}
		
		public override StatusCriteria StatusCriteria
		{
			get{ return StatusCriteria.NotSpam; }
		}

	}
}
