/*
 * Holds one favorite: which user marked which item, under which site settings and application, and
 * whether the item is a post or a section. It is a plain data carrier that the data provider fills
 * and that is passed to the favorites cache and events.
 */
namespace CommunityServer.Components
{
	public class Favorite
	{
		private int favoriteID;
	  private int settingsID;
	  private int userID;
	  private int itemID;
	  private FavoriteType favoriteType;
		/// <summary>
		/// Starts as Unknown, so a favorite built with the empty constructor carries no application
		/// until one is set.
		/// </summary>
		private ApplicationType applicationType = ApplicationType.Unknown;

	  public Favorite()
	  {
	  }

		public Favorite(int favoriteID, int settingsID, int userID, int itemID, FavoriteType favoriteType, ApplicationType applicationType)
	  {
			this.favoriteID = favoriteID;
      this.settingsID = settingsID;
      this.userID = userID;
      this.itemID = itemID;
      this.favoriteType = favoriteType;
			this.applicationType = applicationType;
		}

		public int FavoriteID
		{
			get { return favoriteID; }
			set { favoriteID = value; }
		}

	  public int SettingsID
	  {
      get { return settingsID; }
      set { settingsID = value; }
	  }

	  public int UserID
	  {
      get { return userID; }
      set { userID = value; }
	  }

	  public int ItemID
	  {
	    get { return itemID; }
      set { itemID = value; }
	  }

	  public FavoriteType FavoriteType
	  {
			get { return favoriteType; }
			set { favoriteType = value; }
	  }

		public ApplicationType ApplicationType
		{
			get { return applicationType; }
			set { applicationType = value; }
		}
		
	}
}
