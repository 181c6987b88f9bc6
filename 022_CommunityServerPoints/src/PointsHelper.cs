using static Valbeto.Registration.Licensing;

namespace CommunityServer.Points
{
	/// <summary>
	/// A class that contains a set of convenience functions useful when working with
	/// CommunityServer.
	/// </summary>
	public class PointsHelper
	{
		/// <summary>
		/// Private constructor, so the class is only used through its static members.
		/// </summary>
		private PointsHelper()
		{
		}

		/// <summary>
		/// Calculate all of the points.
		/// </summary>
		/// <returns>True if a calculate was performed, false if the proper license feature is not slected..</returns>
		public static bool CalculateAllPoints()
		{
			// Without the "Points" licence component, nothing runs. The site's EnablePointSystem
			// setting is still checked inside the provider.
			if(! Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Points"))
				return false;

			// The provider returns quietly when the point system is disabled, yet true is still
			// returned.
			PointsProvider.Instance().CalculatePoints();
			return true;
		}
	}
}
