using CommunityServer.Components;
using System.Web;

namespace CommunityServer.Points {
	public abstract class PointsProvider {
		private static readonly PointsProvider instance;

		/// <summary>
		/// Must be overridden in derived classes.
		/// </summary>
		public abstract void CalculatePoints();

		/// <summary>
		/// Must be overridden in derived classes.
		/// </summary>
		/// <param name="post">The posts to calculate points for.</param>
		/// <param name="appType">The type of application this came from.</param>
		/// <param name="state">The state the post is in (created, updated, deleted)</param>
		public abstract void CalculatePoints(Post post, ApplicationType appType, ObjectState state);

		/// <summary>
		/// Must be overridden in derived classes.
		/// </summary>
		/// <param name="rating">The rating to calculate points for</param>
		/// <param name="appType">The type of application this came from.</param>
		/// <param name="state">The state the post is in (created, updated, deleted)</param>
		public abstract void CalculatePoints(Rating rating, ApplicationType appType, ObjectState state);
		
		/// <summary>
		/// Must be overridden in derived classes.
		/// </summary>
		/// <param name="favorite">The favorite to calculate points for.</param>
		/// <param name="appType">The type of application this came from.</param>
		/// <param name="state">The state the post is in (created, updated, deleted)</param>
		public abstract void CalculatePoints(Favorite favorite, ApplicationType appType, ObjectState state);

		/// <summary>
		/// Must be overridden in derived classes.
		/// </summary>
		/// <param name="filterType">The type of post filter</param>
		/// <param name="filterValue">The value of the filter (ex. answered = true; votepoints > 0)</param>
		public abstract void CalculatePoints(PostFilterType filterType, object filterValue);

		/// <summary>
		/// Must be overridden in derived classes.
		/// </summary>
		/// <param name="filterType">The type of user filter</param>
		/// <param name="filterValue">The value of the filter (ex. accepted = true)</param>
		public abstract void CalculatePoints(UserFilterType filterType, object filterValue);

		static PointsProvider() {
			instance = SingletonProviderHelper.LoadInstance("PointsProvider", typeof(DefaultPointsProvider)) as PointsProvider;
		}

		/// <summary>
		/// If loading failed, a catastrophic error page is written for the current request and null
		/// is still returned, so callers must not assume a provider.
		/// </summary>
		public static PointsProvider Instance() {
			if(instance == null)
				CatastrophicMessage.Write(HttpContext.Current, new CSException(CSExceptionType.UnknownError, "PointsProvider could not be loaded"), "[PointsProvider]", "PointsProvider.htm");
			return instance;
		}
	}
}
