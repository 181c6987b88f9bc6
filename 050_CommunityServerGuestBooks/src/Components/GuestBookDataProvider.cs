/*
 * Abstract data-access base for guestbooks. The static constructor reads the configured provider
 * named "GuestBookDataProvider" and creates the default instance that Instance() returns.
 * Instance(Provider) instead keeps one provider per provider name in CSCache and invokes a new one
 * only when the cache has none.
 */
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.GuestBooks.Components 
{
	/// <summary>
	/// Data access for guestbooks
	/// </summary>
	public abstract class GuestBookDataProvider 
	{
		public static readonly string CommonDataProviderName = "GuestBookDataProvider";
		private static GuestBookDataProvider _defaultInstance = null;

		public abstract Book GetBook(int bookID, string appKey);
		public abstract int AddPost(GBPost post, User user);
		public abstract void DeletePost(int SectionID, int PostID);
		public abstract PostSet GetPosts(int SectionID, int PageIndex, int PageSize, bool sortByNewest);

		static GuestBookDataProvider() 
		{
			CreateDefaultCommonProvider();
		}

		public static GuestBookDataProvider Instance() 
		{
			// Returns the instance made in the static constructor. It is null if the created
			// object is not a GuestBookDataProvider, because the as-cast yields null.
			return _defaultInstance;
		}

		public static GuestBookDataProvider Instance(Provider dataProvider) 
		{
			GuestBookDataProvider provider = CSCache.Get(dataProvider.Name) as GuestBookDataProvider;
			if (provider == null) 
			{
				provider = DataProviders.Invoke(dataProvider) as GuestBookDataProvider;
				// Stored under the provider's name, so later calls with the same provider reuse
				// this object while it stays cached.
				CSCache.Max(dataProvider.Name, provider);
			}
			return provider;
		}

		private static void CreateDefaultCommonProvider() 
		{
			CSConfiguration config = CSConfiguration.GetConfig();
			Provider provider = (Provider) config.Providers[CommonDataProviderName];
			_defaultInstance = DataProviders.CreateInstance(provider) as GuestBookDataProvider;
		}

		protected GuestBookDataProvider() {}
	}
}
