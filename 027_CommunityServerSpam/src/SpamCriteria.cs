namespace CommunityServer.Spam
{
	/// <summary>The one pass of SpamRunner in which a rule runs.</summary>
	public enum PassCriteria
	{
		FirstPass,
		SecondPass,
		ThirdPass
	}

	/// <summary>The sign of the score so far for which a rule runs.</summary>
	public enum ScoreCriteria
	{
		AnyScore,
		ZeroScore,
		NegativeScore,
		PositiveScore
	}

	/// <summary>The status band of the score so far (below auto-moderate, below auto-delete, at or above it) for which a rule runs.</summary>
	public enum StatusCriteria
	{
		AnyStatus,
		NotSpam,
		PossibleSpam,
		DefiniteSpam
	}
}
