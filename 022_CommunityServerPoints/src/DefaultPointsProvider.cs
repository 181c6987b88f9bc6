/*
 * Recomputes point totals in SQL Server by running stored procedures, taking every point weight
 * from the current site's settings. The overloads for posts, ratings and favorites limit the work
 * to the affected post, its author and the user involved. The filter overloads send a single ID to
 * a per-item procedure, or send a filter type and value to a set-based one. Every public overload
 * returns early when the site's point system is off, and all database work goes through
 * ExecuteStoredProcedure, which opens a new connection for each call.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using CommunityServer.Components;
using static Valbeto.Registration.Licensing;

namespace CommunityServer.Points
{
	public class DefaultPointsProvider : PointsProvider
	{
        /// <summary>
        /// Read when the provider is constructed; if there is no "SiteSqlServer" entry, the indexer
        /// returns null and construction fails with a NullReferenceException.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["SiteSqlServer"].ConnectionString;

		public DefaultPointsProvider()
		{
		}

		public override void CalculatePoints()
		{
			// A full recalculation runs posts first, then users, each with the Settings filter and
			// a value of 0, which reaches the procedure as the string "0".
			CalculatePoints(PostFilterType.Settings, 0);
			CalculatePoints(UserFilterType.Settings, 0);
		}

		public override void CalculatePoints(Post post, ApplicationType appType, ObjectState state)
		{
			if(!CSContext.Current.SiteSettings.EnablePointSystem)
				return;

			// Recomputes the edited post and its author; for a reply (ParentID not 0), the parent
			// post and its author are also recomputed, in a second database call.
			CalculatePostAndAuthorPoints(post.PostID);

			if(post.ParentID != 0)
				CalculatePostAndAuthorPoints(post.ParentID);
		}

		public override void CalculatePoints(Rating rating, ApplicationType appType, ObjectState state)
		{
			if(!CSContext.Current.SiteSettings.EnablePointSystem)
				return;

			// Only ratings of posts are scored; the rated post and its author are refreshed first,
			// then the rating user, whose procedure receives RaterFactor.
			if(rating.RatingType != RatingType.Post)
				return;

			CalculatePostAndAuthorPoints(rating.ItemID);
			CalculateUserPoints(rating.User.UserID);
		}

		public override void CalculatePoints(Favorite favorite, ApplicationType appType, ObjectState state)
		{
			if(!CSContext.Current.SiteSettings.EnablePointSystem)
				return;

			// Only favorites of users are scored; ItemID is then the ID of the favorited user, so
			// that user is recalculated, not the one who added the favorite.
			if(favorite.FavoriteType != FavoriteType.User)
				return;

			CalculateUserPoints(favorite.ItemID);
		}

		/// <summary>
		/// For the PostID filter, filterValue goes through Convert.ToInt32, so 42 or "42" both
		/// work, null becomes 0, and non-numeric text throws FormatException.
		/// </summary>
		public override void CalculatePoints(PostFilterType filterType, object filterValue)
		{
			if(!CSContext.Current.SiteSettings.EnablePointSystem)
				return;

			// If the postid is specified then call the optimized version
			if(filterType == PostFilterType.PostID)
				this.CalculatePostPoints(Convert.ToInt32(filterValue));
			else
				this.CalculatePostPoints(filterType, filterValue);
		}

		/// <summary>
		/// The same conversion rules apply to the UserID filter; any other filter goes to the
		/// set-based user procedure.
		/// </summary>
		public override void CalculatePoints(UserFilterType filterType, object filterValue)
		{
			if(!CSContext.Current.SiteSettings.EnablePointSystem)
				return;

			// If the userid is specified then call the optimized version
			if(filterType == UserFilterType.UserID)
				this.CalculateUserPoints(Convert.ToInt32(filterValue));
			else
				this.CalculateUserPoints(filterType, filterValue);
		}


		// POSTS //
		private void CalculatePostPoints(PostFilterType filterType, object filterValue)
		{
			SiteSettings cf = CSContext.Current.SiteSettings;

			// Eleven slots hold the settings scope, the filter and every post-related weight; the
			// array size must match the slots filled, because a null entry would reach
			// Parameters.Add.
			SqlParameter[] parameters = new SqlParameter[11];
				parameters[0] = this.CreateParameter("@SettingsID", SqlDbType.Int, cf.SettingsID);
				parameters[1] = this.CreateParameter("@FilterType", SqlDbType.Int, filterType);
				// filterValue is sent as text of at most 255 characters, so a null filterValue
				// throws here before any database call.
				parameters[2] = this.CreateParameter("@FilterValue", SqlDbType.VarChar, 255, filterValue.ToString());
				parameters[3] = this.CreateParameter("@PostFactor", SqlDbType.Int, cf.PointsPostFactor);
				parameters[4] = this.CreateParameter("@ReplyFactor", SqlDbType.Int, cf.PointsReplyFactor);
				parameters[5] = this.CreateParameter("@ReplierFactor", SqlDbType.Int, cf.PointsReplierFactor);
				parameters[6] = this.CreateParameter("@RatingFactor", SqlDbType.Int, cf.PointsRatingFactor);
				parameters[7] = this.CreateParameter("@DownloadFactor", SqlDbType.Int, cf.PointsDownloadFactor);
				parameters[8] = this.CreateParameter("@DownloaderFactor", SqlDbType.Int, cf.PointsDownloaderFactor);
				parameters[9] = this.CreateParameter("@FavoritePostFactor", SqlDbType.Int, cf.PointsFavoritePostFactor);
				parameters[10] = this.CreateParameter("@ForumRatingType", SqlDbType.Int, cf.SectionRatingType);

			this.ExecuteStoredProcedure("cs_Points_CalculateForPost_Set", parameters);
		}

		// USERS //
		private void CalculateUserPoints(UserFilterType filterType, object filterValue)
		{
			SiteSettings cf = CSContext.Current.SiteSettings;

			// Only the weights for favorited users and raters, plus SectionRatingType, are sent
			// for users; post weights are not.
			SqlParameter[] parameters = new SqlParameter[6];
				parameters[0] = this.CreateParameter("@SettingsID", SqlDbType.Int, cf.SettingsID);
				parameters[1] = this.CreateParameter("@FilterType", SqlDbType.Int, filterType);
				parameters[2] = this.CreateParameter("@FilterValue", SqlDbType.VarChar, 255, filterValue.ToString());
				parameters[3] = this.CreateParameter("@FavoriteUserFactor", SqlDbType.Int, cf.PointsFavoriteUserFactor);
				parameters[4] = this.CreateParameter("@RaterFactor", SqlDbType.Int, cf.PointsRaterFactor);
				parameters[5] = this.CreateParameter("@ForumRatingType", SqlDbType.Int, cf.SectionRatingType);

			this.ExecuteStoredProcedure("cs_Points_CalculateForUser_Set", parameters);
		}

		private void CalculatePostAndAuthorPoints(int postID)
		{

			SiteSettings cf = CSContext.Current.SiteSettings;

			// Combines the post weights of CalculatePostPoints(int) with the user weights of
			// CalculateUserPoints(int), so that one procedure call can update a post and its
			// author together.
			SqlParameter[] parameters = new SqlParameter[12];
				parameters[0] = this.CreateParameter("@SettingsID", SqlDbType.Int, cf.SettingsID);
				parameters[1] = this.CreateParameter("@PostID", SqlDbType.Int, postID);
				parameters[2] = this.CreateParameter("@PostFactor", SqlDbType.Int, cf.PointsPostFactor);
				parameters[3] = this.CreateParameter("@ReplyFactor", SqlDbType.Int, cf.PointsReplyFactor);
				parameters[4] = this.CreateParameter("@ReplierFactor", SqlDbType.Int, cf.PointsReplierFactor);
				parameters[5] = this.CreateParameter("@RatingFactor", SqlDbType.Int, cf.PointsRatingFactor);
				parameters[6] = this.CreateParameter("@DownloadFactor", SqlDbType.Int, cf.PointsDownloadFactor);
				parameters[7] = this.CreateParameter("@DownloaderFactor", SqlDbType.Int, cf.PointsDownloaderFactor);
				parameters[8] = this.CreateParameter("@FavoritePostFactor", SqlDbType.Int, cf.PointsFavoritePostFactor);
				parameters[9] = this.CreateParameter("@FavoriteUserFactor", SqlDbType.Int, cf.PointsFavoriteUserFactor);
				parameters[10] = this.CreateParameter("@RaterFactor", SqlDbType.Int, cf.PointsRaterFactor);
				parameters[11] = this.CreateParameter("@ForumRatingType", SqlDbType.Int, cf.SectionRatingType);
			this.ExecuteStoredProcedure("cs_Points_CalculateForPostAndAuthor", parameters);
		}


		// POSTS //
		private void CalculatePostPoints(int postID)
		{
			SiteSettings cf = CSContext.Current.SiteSettings;

			SqlParameter[] parameters = new SqlParameter[10];
				parameters[0] = this.CreateParameter("@SettingsID", SqlDbType.Int, cf.SettingsID);
				parameters[1] = this.CreateParameter("@PostID", SqlDbType.Int, postID);
				parameters[2] = this.CreateParameter("@PostFactor", SqlDbType.Int, cf.PointsPostFactor);
				parameters[3] = this.CreateParameter("@ReplyFactor", SqlDbType.Int, cf.PointsReplyFactor);
				parameters[4] = this.CreateParameter("@ReplierFactor", SqlDbType.Int, cf.PointsReplierFactor);
				parameters[5] = this.CreateParameter("@RatingFactor", SqlDbType.Int, cf.PointsRatingFactor);
				parameters[6] = this.CreateParameter("@DownloadFactor", SqlDbType.Int, cf.PointsDownloadFactor);
				parameters[7] = this.CreateParameter("@DownloaderFactor", SqlDbType.Int, cf.PointsDownloaderFactor);
				parameters[8] = this.CreateParameter("@FavoritePostFactor", SqlDbType.Int, cf.PointsFavoritePostFactor);
				parameters[9] = this.CreateParameter("@ForumRatingType", SqlDbType.Int, cf.SectionRatingType);

			// Used for the PostID filter; it updates one post without its author, unlike
			// CalculatePostAndAuthorPoints.
			this.ExecuteStoredProcedure("cs_Points_CalculateForPost", parameters);
		}

		// USERS //
		private void CalculateUserPoints(int userID)
		{
			SiteSettings cf = CSContext.Current.SiteSettings;

			SqlParameter[] parameters = new SqlParameter[5];
				parameters[0] = this.CreateParameter("@SettingsID", SqlDbType.Int, cf.SettingsID);
				parameters[1] = this.CreateParameter("@UserID", SqlDbType.Int, userID);
				parameters[2] = this.CreateParameter("@FavoriteUserFactor", SqlDbType.Int, cf.PointsFavoriteUserFactor);
				parameters[3] = this.CreateParameter("@RaterFactor", SqlDbType.Int, cf.PointsRaterFactor);
				parameters[4] = this.CreateParameter("@ForumRatingType", SqlDbType.Int, cf.SectionRatingType);

			// Used for the UserID filter, and after ratings and user favorites, to refresh a
			// single user.
			this.ExecuteStoredProcedure("cs_Points_CalculateForUser", parameters);
		}

		private SqlParameter CreateParameter(string name, SqlDbType dbType, object value)
		{
			SqlParameter parameter = new SqlParameter(name, dbType);
			parameter.Value = value;
			return parameter;
		}

		/// <summary>
		/// For variable-length types, Size caps what is sent, so a longer string is cut to 255
		/// characters on the client.
		/// </summary>
		private SqlParameter CreateParameter(string name, SqlDbType dbType, int size, object value)
		{
			SqlParameter parameter = new SqlParameter(name, dbType, size);
			parameter.Value = value;
			return parameter;
		}

		/// <summary>
		/// Each call opens its own connection, and the using block disposes it even when
		/// ExecuteNonQuery throws; exceptions propagate to the caller. Every caller builds a new
		/// array, because Add rejects a SqlParameter that already belongs to another command's
		/// collection.
		/// </summary>
		private void ExecuteStoredProcedure(string name, SqlParameter[] parameters)
		{
			using(SqlConnection cn = new SqlConnection(connectionString))
			{
				SqlCommand cmd = new SqlCommand(name, cn);
				cmd.CommandType = CommandType.StoredProcedure;

				foreach(SqlParameter parameter in parameters)
					cmd.Parameters.Add(parameter);

				cn.Open();
				cmd.ExecuteNonQuery();
				cn.Close();
			}
		}
	}
}
