/*
 * Supplies ListExpressUrls objects. The static constructor builds one shared default from the
 * provider named CSMUrlsProvider in the configuration. Instance(Provider) builds and caches
 * instances per provider name.
 */
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Mail.Common.Components
{
	/// <summary>
	/// UrlsDataProvider Factory.
	/// </summary>
	public class ListExpressUrls : ApplicationUrls
	{
		public static readonly string GalleryUrlsProviderName = "CSMUrlsProvider";
		private static ListExpressUrls _defaultInstance = null;

		public ListExpressUrls()
		{
		}

		/// <summary>
		/// Runs before any static member is first used, so Instance() sees the default already set.
		/// </summary>
		static ListExpressUrls()
		{
			CreateDefaultCommonProvider();
		}

		public static ListExpressUrls Instance()
		{
			return _defaultInstance;
		}

		public static ListExpressUrls Instance(Provider dataProvider)
		{
			// Looks up the cache by provider name. On a miss, DataProviders.Invoke builds the
			// object and CSCache.Max stores it under that name for later calls.
			ListExpressUrls instance = CSCache.Get(dataProvider.Name) as ListExpressUrls;
			if(instance == null)
			{
				instance = DataProviders.Invoke(dataProvider) as ListExpressUrls;
				CSCache.Max(dataProvider.Name, instance);
			}
			return instance;
		}

		private static void CreateDefaultCommonProvider()
		{
			Provider provider = (Provider)CSConfiguration.GetConfig().Providers[GalleryUrlsProviderName];

			// If the configuration has no CSMUrlsProvider entry, a plain ListExpressUrls is used
			// instead.
			if (provider != null)
			{
				_defaultInstance = CreateInstance(provider) as ListExpressUrls;
			}
			else
			{
				_defaultInstance = new ListExpressUrls();
			}
		}

		public virtual string ManageMySubscriptions
		{
			get{return "blah";}
		}

		public virtual string ManageSubscription(int sectionID)
        {
			return "blah2";
		}
	}
}
