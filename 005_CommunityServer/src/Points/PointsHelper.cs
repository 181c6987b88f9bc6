using CommunityServer.Components;

namespace CommunityServer.Points
{
	/// <summary>
	/// This class utilizes the points provider to support points calculation.
	/// </summary>
	public class PointsHelper
	{
		private PointsHelper() {}

		#region PointScore calculation methods

		/// <summary>
		/// Calculates the points through the points provider, if the points component is licensed.
		/// </summary>
		/// <returns>Whether or not the points were calculated</returns>
		public static bool CalculateAllPoints()
		{
			//Licensing
			if( !Valbeto.Registration.Licensing.CommunityServer.IsComponentEnabled("Points") )
				return false;

		    PointsProvider.Instance().CalculatePoints();
		    return true;
		}

		#endregion PointScore calculation methods
	}
}
