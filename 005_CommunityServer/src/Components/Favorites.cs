/*
 * Static gateway for users' favorites that sends reads and writes to the common data provider and
 * caches reads per key in both the shared cache and the current request context. Each write
 * persists first, then drops the user's cached lists of that favorite type, then raises the add or
 * remove event. Favorite post and section lists are filtered by the context user's view permission
 * before caching. Their keys include that user's role key, so a filtered list is shared only
 * between callers with the same role key. Loads take a per-key lock, so only one caller loads a
 * given key at a time.
 */
namespace CommunityServer.Components
{
  using System.Collections.Generic;
  using CommunityServer.Components;
  using System.Diagnostics.CodeAnalysis;

  public class Favorites
  {
    private Favorites()
    {
    }

    /// <summary>
    /// Adds a favorite.
    /// </summary>
    public static int AddFavorite(Favorite favorite)
    {
      // The provider returns the new ID, which is handed back only after the user's cached lists
      // are cleared, so the next read reloads them with the addition.
      int favoriteID = CommonDataProvider.Instance().AddFavorite(favorite);
      Favorites.RemoveUserFavoritesFromCache(favorite);
      CSEvents.FavoriteAdded(favorite, favorite.ApplicationType);
      return favoriteID;
    }

    /// <summary>
    /// Deletes a favorite.
    /// </summary>
    public static void DeleteFavorite(FavoriteType favoriteType, int favoriteID)
    {
      // The stored favorite is loaded first because invalidation needs its user ID and type and
      // the event needs its application type, while only the favorite ID is known here.
      Favorite favorite = Favorites.GetFavorite(favoriteType, favoriteID);
      CommonDataProvider.Instance().DeleteFavorite(favorite);
      Favorites.RemoveUserFavoritesFromCache(favorite);
      CSEvents.FavoriteRemoved(favorite, favorite.ApplicationType);
    }

    /// <summary>
    /// Deletes a favorite.
    /// </summary>
    public static void DeleteFavorite(FavoriteType favoriteType, int userID, int itemID)
    {
      // Same order as the overload above, but the favorite is located by user and item instead of
      // by its own ID.
      Favorite favorite = Favorites.GetFavorite(favoriteType, userID, itemID);
      CommonDataProvider.Instance().DeleteFavorite(favorite);
      Favorites.RemoveUserFavoritesFromCache(favorite);
      CSEvents.FavoriteRemoved(favorite, favorite.ApplicationType);
    }

    /// <summary>
    /// Gets a favorite.
    /// </summary>
    public static Favorite GetFavorite(FavoriteType favoriteType, int favoriteID)
    {
      return CommonDataProvider.Instance().GetFavorite(favoriteType, favoriteID);
    }

    /// <summary>
    /// Gets a favorite.
    /// </summary>
    public static Favorite GetFavorite(FavoriteType favoriteType, int userID, int itemID)
    {
      return CommonDataProvider.Instance().GetFavorite(favoriteType, userID, itemID);
    }

    /// <summary>
    /// Gets favorites.
    /// </summary>
    public static List<Favorite> GetFavorites(FavoriteType favoriteType, int userID)
    {
      return Favorites.GetFavorites(favoriteType, userID, true);
    }

    /// <summary>
    /// Gets favorites.
    /// </summary>
    public static List<Favorite> GetFavorites(FavoriteType favoriteType, int userID, bool cacheable)
    {
      // Per-request storage is keyed by the same string as the shared cache, so repeated calls
      // within one request reuse the same list.
      var threadContext = CSContext.Current;
      List<Favorite> favorites = null;
      // Example: type Post and user 7 give "Favorites:Post:7", the same format that
      // RemoveUserFavoritesFromCache clears.
      string cacheKey = string.Format("Favorites:{0}:{1}", favoriteType, userID);
      // A non-cacheable call evicts the shared entry and skips the shared lookup, which forces a
      // provider load unless this request already holds the list.
      if (!cacheable)
        CSCache.Remove(cacheKey);
      else
      {
        favorites = CSCache.Get(cacheKey) as List<Favorite>;
      }
      if (favorites == null)
      {
        object cacheEntryLock;
        // The lock object is handed out per key, so concurrent loads of one key wait here while
        // other keys proceed; the finally block releases it even if the provider throws.
        System.Threading.Monitor.Enter(cacheEntryLock = CSCache.GetCacheEntryLock(cacheKey, 0, 0, null));
        try
        {
          // Re-check after taking the lock, because another caller may have loaded the list while
          // this one waited.
          if ((favorites = threadContext[cacheKey] as List<Favorite>) != null)
            return favorites;
          else if (cacheable && (favorites = CSCache.Get(cacheKey) as List<Favorite>) != null)
            return favorites;

          favorites = CommonDataProvider.Instance().GetFavorites(favoriteType, userID);
          if (cacheable)
            CSCache.Insert(cacheKey, favorites, CSCache.MinuteFactor / 2);
          // The list is stored in the request context in both modes, so a later call in the same
          // request gets it without touching the shared cache.
          threadContext[cacheKey] = favorites;
        }
        finally
        {
          System.Threading.Monitor.Exit(cacheEntryLock);
        }

      }
      return favorites;
    }

    /// <summary>
    /// Clears the plain list for the favorite's type and user, then clears by pattern every
    /// permission-filtered post or section list of that user, since those keys also vary by
    /// application type and role key.
    /// </summary>
    private static void RemoveUserFavoritesFromCache(Favorite favorite)
    {
      string key = string.Format("Favorites:{0}:{1}", favorite.FavoriteType, favorite.UserID);
      CSCache.Remove(key);
      switch (favorite.FavoriteType)
      {
        case FavoriteType.Post:
          RemoveFavoritePostsFromCache(favorite.UserID);
          break;
        case FavoriteType.Section:
          RemoveFavoriteSectionsFromCache(favorite.UserID);
          break;
      }
    }

    /// <summary>
    /// Its caller passes a user ID here; the pattern targets keys built by GetPosts, e.g.
    /// "FavoritePosts:7-AT:All-R:K" for user 7.
    /// </summary>
    private static void RemoveFavoritePostsFromCache(int postID)
    {
      string key = string.Format("FavoritePosts:{0}-.*?", postID);
      CSCache.RemoveByPattern(key);
    }

    private static void RemoveFavoriteSectionsFromCache(int sectionID)
    {
      string key = string.Format("FavoriteSections:{0}-.*?", sectionID);
      CSCache.RemoveByPattern(key);
    }

    /// <summary>
    /// Gets favorite posts.
    /// </summary>
    public static List<Post> GetPosts(int userID, ApplicationType applicationType)
    {
      return Favorites.GetPosts(userID, applicationType, true);
    }

    /// <summary>
    /// Gets favorite posts.
    /// </summary>
    public static List<Post> GetPosts(int userID, ApplicationType applicationType, bool cacheable)
    {
      // The permission check and the role key both come from the context user, not from userID.
      // userID chooses whose favorites are read, and the context user decides which of them are
      // kept.
      var threadContext = CSContext.Current;
      var user = threadContext.User;
      List<Post> posts = null;

      // Example: user 7, ApplicationType.All and role key K give "FavoritePosts:7-AT:All-R:K".
      string cacheKey = string.Format("FavoritePosts:{0}-AT:{1}-R:{2}", userID, applicationType, user.RoleKey);
      if (!cacheable)
        CSCache.Remove(cacheKey);
      else
      {
        posts = CSCache.Get(cacheKey) as List<Post>;
      }
      if (posts == null)
      {
        object cacheEntryLock;
        System.Threading.Monitor.Enter(cacheEntryLock = CSCache.GetCacheEntryLock(cacheKey, 0, 0, null));
        try
        {
          if ((posts = threadContext[cacheKey] as List<Post>) != null)
            return posts;
          else if (cacheable && (posts = CSCache.Get(cacheKey) as List<Post>) != null)
            return posts;

          posts = CommonDataProvider.Instance().GetFavoritePosts(userID, applicationType);
          // Only posts whose section the context user may view are kept; a null or empty result
          // skips filtering and is cached as is.
          if (posts != null && posts.Count > 0)
          {
            List<Post> postsVisibleToUser = new List<Post>();
            // Check permissions to ensure the calling user can view this post
            foreach (Post post in posts)
            {
              if (Permissions.ValidatePermissions(post.Section, Permission.View, user))
                postsVisibleToUser.Add(post);
            }

            // now use our new collection of posts that the user can actually see
            posts.Clear();
            // The provider's list is emptied and refilled in place, so the object cached is the
            // filtered list.
            posts.AddRange(postsVisibleToUser);
          }
          if (cacheable)
            CSCache.Insert(cacheKey, posts, CSCache.MinuteFactor / 2);
          threadContext[cacheKey] = posts;
        }
        finally
        {
          System.Threading.Monitor.Exit(cacheEntryLock);
        }
      }
      return posts;
    }

    /// <summary>
    /// Gets favorite posts of all applications.
    /// </summary>
    public static List<Post> GetPosts(int userID)
    {
      return Favorites.GetPosts(userID, ApplicationType.All, true);
    }

    /// <summary>
    /// Gets the users the user has marked as favorites (those that still exist).
    /// </summary>
    public static List<User> GetUsers(int userID)
    {
      // Always returns a list, skipping favorites whose item ID no longer resolves to a user, so
      // the result can be shorter than the favorites.
      List<User> users = new List<User>();
      List<Favorite> favorites = GetFavorites(FavoriteType.User, userID);
      if (favorites != null)
      {
        foreach (Favorite favorite in favorites)
        {
          User user = Users.GetUser(favorite.ItemID, false);
          if (user != null)
            users.Add(user);
        }
      }
      return users;
    }

    /// <summary>
    /// Gets favorite sections of all applications.
    /// </summary>
    public static List<Section> GetSections(int userID)
    {
      return Favorites.GetSections(userID, ApplicationType.All, true);
    }

    /// <summary>
    /// Gets favorite sections.
    /// </summary>
    public static List<Section> GetSections(int userID, ApplicationType applicationType)
    {
      return Favorites.GetSections(userID, applicationType, true);
    }

    /// <summary>
    /// Gets favorite sections.
    /// </summary>
    public static List<Section> GetSections(int userID, ApplicationType applicationType, bool cacheable)
    {
      var threadContext = CSContext.Current;
      var user = threadContext.User;
      List<Section> sections = null;
      // Same caching and filtering scheme as GetPosts, except that each section is checked
      // directly instead of through a post's section.
      string cacheKey = string.Format("FavoriteSections:{0}-AT:{1}-R:{2}", userID, applicationType, user.RoleKey);
      if (!cacheable)
        CSCache.Remove(cacheKey);
      else
      {
        sections = CSCache.Get(cacheKey) as List<Section>;
      }
      if (sections == null)
      {
        object cacheEntryLock;
        System.Threading.Monitor.Enter(cacheEntryLock = CSCache.GetCacheEntryLock(cacheKey, 0, 0, null));
        try
        {
          if ((sections = threadContext[cacheKey] as List<Section>) != null)
            return sections;
          else if (cacheable && (sections = CSCache.Get(cacheKey) as List<Section>) != null)
            return sections;

          sections = CommonDataProvider.Instance().GetFavoriteSections(userID, applicationType);
          if (sections != null && sections.Count > 0)
          {
            List<Section> sectionsVisibleToUser = new List<Section>();
            // Check permissions to ensure the calling user can view this section
            foreach (Section section in sections)
            {
              if (Permissions.ValidatePermissions(section, Permission.View, user))
                sectionsVisibleToUser.Add(section);
            }

            // now use our new collection of sections that the user can actually see
            sections.Clear();
            sections.AddRange(sectionsVisibleToUser);
          }
          if (cacheable)
            CSCache.Insert(cacheKey, sections, CSCache.MinuteFactor / 2);
          threadContext[cacheKey] = sections;
        }
        finally
        {
          System.Threading.Monitor.Exit(cacheEntryLock);
        }
      }
      return sections;
    }
  }
}
