/*
 * Scores user creations by how many accounts were created from the same IP address in a recent
 * window. Per IP, a list of creation times is kept in the shared CSCache under "CreateUser:" plus
 * the address. Each call appends the new time, drops times older than the window, scores the
 * survivors and stores the pruned list back with an expiry equal to the window.
 */
using System;
using System.Collections.Generic;

using Valbeto.DynamicConfiguration.Components;

using CommunityServer.Components;

namespace CommunityServer.Spam.Scorers
{
    public class IPFrequencyUserCreateContentScorer : ConfigurableContentScorerBase
    {
        private System.Guid _contentScorerId = new System.Guid("F4C397E4-80AC-43b4-95FF-FA9B5F5B2002");
        private int _defaultPoints = 1;
        private int _defaultTimespan = 5;

        #region Public Properties

        public override System.Guid ContentScorerId
        {
            get { return _contentScorerId; }
        }

        public override string ScorerName
        {
            get { return "User Creation IP Frequency"; }
        }

        public override string ScorerDescription
        {
            get { return "Determines if the user being created is coming from an IP address that is repeatedly creating users."; }
        }

        #endregion

        #region Public Methods

        public override bool TryGetScore(ScoreableContent scoreableContent, out int score)
        {
            score = 0;

            // Don't run the rule if this isn't a user creation.
            if (!scoreableContent.SourceType.Equals(typeof(User)) || scoreableContent.AuthorIPAddress == null)
            {
                return true;
            }

            string cachedKey = string.Format("CreateUser:{0}", scoreableContent.AuthorIPAddress.ToString());

            int pointsPerFind = GetIntValue("points", _defaultPoints);
            int timespanInMinutes = GetIntValue("timespan", _defaultTimespan);

            List<DateTime> dateList = CSCache.Get(cachedKey) as List<DateTime>;
            if (dateList == null)
            {
                dateList = new List<DateTime>();
            }

            dateList.Add(scoreableContent.CreationDateTime);
            List<DateTime> newList = new List<DateTime>();
            // The cutoff is taken from DateTime.Now, so the new creation time is filtered like the
            // others and counts only if it is later than the window start.
            DateTime timespan = DateTime.Now.AddMinutes(-1 * timespanInMinutes);
            foreach (DateTime date in dateList)
            {
                if (date > timespan)
                {
                    newList.Add(date);
                }
            }

            // With the defaults of 1 point and 5 minutes, two earlier creations in the last 5
            // minutes plus this one give 1 * 3 = 3.
            score = pointsPerFind * newList.Count;

            CSCache.Remove(cachedKey);
            CSCache.Insert(cachedKey, newList, timespanInMinutes * 60);

            return true;
        }
        
        public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[]
				{
					new PropertyGroup("spamOptions", "Spam Settings", 1)
				};
			
            groups[0].Properties.Add(new Property("points", "Points per user created in timespan.", PropertyType.Int, 0, _defaultPoints.ToString()));
            groups[0].Properties.Add(new Property("timespan", "Number of minutes to track user creation frequency.", PropertyType.Int, 1, _defaultTimespan.ToString()));
            return groups;
		}

        #endregion
    }
}
