namespace CommunityServer.Components
{
	/// <summary>
	/// An item rated by users: the number of ratings and their sum (RatingSum over TotalRatings is
	/// the average).
	/// </summary>
	public interface IRateable
	{
		int TotalRatings { get; set; }

		int RatingSum { get; set; }

		double RatingAverage { get; }
	}
}
