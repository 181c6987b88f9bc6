using System;
using CommunityServer.Components;

namespace CommunityServer.Spam
{
	/// <summary>
	/// A content scorer whose settings (and whether it is enabled) are kept as a configurable add-on
	/// under its ContentScorerId.
	/// </summary>
	public abstract class ConfigurableContentScorerBase : ConfigurableAddon, IContentScorer
	{
		public abstract Guid ContentScorerId { get; }

		public abstract string ScorerName { get; }

		public abstract string ScorerDescription { get; }

		public abstract bool TryGetScore(ScoreableContent scoreableContent, out int score);

		/// <summary>Saved at once, as the control panel sets it and saves nothing else.</summary>
		public bool Enabled
		{
			get { return GetBoolValue("enabled", true); }
			set
			{
				SetStringValue("enabled", value.ToString());
				Commit();
			}
		}

		public override Guid AddonId { get { return ContentScorerId; } }

		public override string AddonName { get { return ScorerName; } }
	}
}
