using System;

namespace CommunityServer.Spam
{
    public interface IContentScorer
    {
        /// <summary>
        /// Identify scorers by this Guid, not by name. When TryGetScore returns false, disregard
        /// score.
        /// </summary>
        Guid ContentScorerId { get; }

        string ScorerName { get; }

        string ScorerDescription { get; }

        bool Enabled { get; set; }


        /// <returns>true if the scorer returns a score or false if it cannot be evaluated</returns>
        bool TryGetScore(ScoreableContent scoreableContent, out int score);
    }
}
