/*
 * Defines the contract for point calculation and holds one process-wide implementation, chosen by
 * configuration under the name "PointsProvider" and defaulting to DefaultPointsProvider.
 */
using System.Data.SqlClient;
using System.Web;
using CommunityServer.Components;
using static Valbeto.Registration.Licensing;

namespace CommunityServer.Points
{
	public abstract class PointsProvider
	{
		private static readonly PointsProvider instance;

		public abstract void CalculatePoints();
		public abstract void CalculatePoints(Post post, ApplicationType appType, ObjectState state);
		public abstract void CalculatePoints(Rating rating, ApplicationType appType, ObjectState state);
		public abstract void CalculatePoints(Favorite favorite, ApplicationType appType, ObjectState state);
		public abstract void CalculatePoints(PostFilterType filterType, object filterValue);
		public abstract void CalculatePoints(UserFilterType filterType, object filterValue);

		static PointsProvider()
		{
			// Runs once, on first use of the class; if the loaded object is not a PointsProvider,
			// the as-cast leaves the field null.
			instance = SingletonProviderHelper.LoadInstance("PointsProvider", typeof(DefaultPointsProvider)) as PointsProvider;
		}

		/// <summary>
		/// Returns the instance of the subclass.
		/// </summary>
		/// <returns>The subclass for this base class.</returns>
		public static PointsProvider Instance()
		{
			// A null instance is reported through CatastrophicMessage.Write with the
			// PointsProvider.htm page, and the null field is still returned.
			if(instance == null)
				CatastrophicMessage.Write(System.Web.HttpContext.Current, new CommunityServer.Components.CSException(CommunityServer.Components.CSExceptionType.NullProvider, "PointsProvider could not be loaded"), "[PointsProvider]", "PointsProvider.htm");
			return instance;

		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected PointsProvider() {}
	}
}
