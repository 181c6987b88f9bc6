using CommunityServer.Urls;

namespace CommunityServer.Components
{
	/// <summary>
	/// Base of the url classes of the applications (blogs, forums, groups ...): each url is a
	/// named entry of the site url configuration (see SiteUrls) formatted with its arguments.
	/// </summary>
	public abstract class ApplicationUrls
	{
		/// <summary>
		/// Creates the url class configured by the provider entry.
		/// </summary>
		public static ApplicationUrls CreateInstance(Valbeto.Common.Components.Provider provider)
		{
			return DataProviders.Invoke(provider) as ApplicationUrls;
		}

		protected virtual UrlsData UrlData
		{
			get { return SiteUrls.Instance().UrlData; }
		}

		public string FormatUrl(string name)
		{
			return UrlData.FormatUrl(name);
		}

		public string FormatUrl(string name, params object[] parameters)
		{
			return UrlData.FormatUrl(name, parameters);
		}
	}
}
