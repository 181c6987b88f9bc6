using System;
using System.Collections;
using CommunityServer.Components;
using Valbeto.Common.Components;

namespace CommunityServer.Spam
{
	/// <summary>
	/// The spam scorers of the site: every IContentScorer class in the application's assemblies
	/// (one instance each, found once and cached).
	/// </summary>
	public static class ContentScorers
	{
		private const string CacheKey = "CommunityServer.Spam.ContentScorers";

		public static ContentScorerCollection GetContentScorers()
		{
			return GetContentScorers(true);
		}

		public static ContentScorerCollection GetContentScorers(bool cacheable)
		{
			ContentScorerCollection scorers = cacheable ? CSCache.Get(CacheKey) as ContentScorerCollection : null;
			if (scorers == null)
			{
				scorers = new ContentScorerCollection(new TypeFinder().FindType(typeof(IContentScorer)));
				CSCache.Insert(CacheKey, scorers, CSCache.HourFactor);
			}
			return scorers;
		}

		/// <summary>
		/// The scorer with the given id, or null.
		/// </summary>
		public static IContentScorer GetContentScorer(Guid contentScorerId)
		{
			foreach (IContentScorer scorer in GetContentScorers(true))
			{
				if (scorer.ContentScorerId == contentScorerId)
					return scorer;
			}
			return null;
		}

		public static void ClearContentScorersCache()
		{
			CSCache.Remove(CacheKey);
		}
	}

	/// <summary>
	/// A list of scorers that scores content with all of its enabled scorers.
	/// </summary>
	public class ContentScorerCollection : ArrayList
	{
		public ContentScorerCollection(ICollection scorers) : base(scorers)
		{
		}

		/// <summary>
		/// The sum of the scores of the enabled scorers that can score the content; false when
		/// none can.
		/// </summary>
		public bool TryGetScore(ScoreableContent content, out int score)
		{
			score = 0;
			bool scored = false;
			foreach (IContentScorer scorer in this)
			{
				int value;
				if (scorer.Enabled && scorer.TryGetScore(content, out value))
				{
					score += value;
					scored = true;
				}
			}
			return scored;
		}
	}
}
