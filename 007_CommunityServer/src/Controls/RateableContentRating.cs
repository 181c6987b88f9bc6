namespace CommunityServer.Controls
{
	/// <summary>
	/// Star rating control without a details popup.
	/// </summary>
	public class RateableContentRating : RateableContentStarRatingBase
	{
		/// <summary>
		/// Hides ratings details
		/// </summary>
		/// <returns></returns>
		protected override bool GetEnableDetails()
		{
			// Without details, the title uses Rating_AltText, which has no count argument.
			return false;
		}

		/// <summary>
		/// No details popup
		/// </summary>
		/// <returns></returns>
		protected override string GetViewDetailsScript()
		{
			return string.Empty;
		}
	}
}
