using CommunityServer.Components;

namespace CommunityServer.Hubs.Components
{
	/// <summary>
	/// Represents a page within a hub
	/// </summary>
	public class HubPage : Post, IFavorableContent, IViewableContent
	{
		/// <summary>
		/// Gets the application type.
		/// </summary>
		/// <value>The application type.</value>
		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Hub; }
		}

		/// <summary>
		/// Hub cached on first read; assigning through the setter skips the lookup.
		/// </summary>
		Section section = null;

		/// <summary>
		/// Gets the section for this content item.
		/// </summary>
		public override Section Section
		{
			get
			{
				// Loads only while null, so a lookup that returns null is repeated on every read.
				if (section == null)
				{
					section = Hubs.GetHub(base.SectionID, true);
				}

				return section;
			}
			set
			{
				section = value;
			}
		}
		#region IFavoriteableObject Members

		/// <summary>
		/// Label reported to callers; storage itself uses FavoriteType.Post keyed by PostID.
		/// </summary>
		string IFavorableContent.FavoriteType
		{
			get { return "HubPage"; }
		}

		/// <summary>
		/// Determines whether the specified user is favorite.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>
		/// 	<c>true</c> if the specified user is favorite; otherwise, <c>false</c>.
		/// </returns>
		bool IFavorableContent.IsFavorite(User user)
		{
			// Must use the same FavoriteType.Post and PostID that AddToFavorites writes, or a
			// saved favorite would not be found.
			return (Favorites.GetFavorite(FavoriteType.Post, user.UserID, this.PostID) != null);
		}

		/// <summary>
		/// Adds to favorites.
		/// </summary>
		/// <param name="user">The user.</param>
		void IFavorableContent.AddToFavorites(User user)
		{
			Favorite fav = new Favorite();
			fav.ApplicationType = ApplicationType.Hub;
			fav.FavoriteType = FavoriteType.Post;
			fav.ItemID = this.PostID;
			fav.SettingsID = user.SettingsID;
			fav.UserID = user.UserID;
			Favorites.AddFavorite(fav);
		}

		/// <summary>
		/// Removes from favorites.
		/// </summary>
		/// <param name="user">The user.</param>
		void IFavorableContent.RemoveFromFavorites(User user)
		{
			Favorites.DeleteFavorite(FavoriteType.Post, user.UserID, this.PostID);
		}

		#endregion
	}
}
