using System;
using CommunityServer.Components;
using CommunityServer.Urls;

namespace CommunityServer.Hubs.Components
{
	public class HubLocation : CSLocation
	{
		public HubLocation(string path,
			string physicalPath,
			string themeDirectory,
			bool exclude,
			string applicationType)
			: base(path, physicalPath, themeDirectory, exclude, applicationType)
		{
		}

		public override string GetReWrittenUrl(ReWrittenUrl url, string path, string queryString)
		{
			// Without an "app" value the default location rewriting applies.
			string hubKey = url.NamedValue(path, "app");

			if (String.IsNullOrEmpty(hubKey))
				return base.GetReWrittenUrl(url, path, queryString);

			CSContext csContext = CSContext.Current;
			ThemePage theme = new ThemePage();

			HubsContext hubContext = (HubsContext)csContext.ApplicationContexts[HubsContext.ApplicationType];
			// The hub's theme is looked up only when the hub context has none yet, and is then
			// kept there.
			if (String.IsNullOrEmpty(hubContext.HubTheme))
			{
				hubContext.HubTheme = Hubs.GetHub(hubKey, true, true).Theme;
			}

			theme.Name = hubContext.HubTheme;

			return url.GetReWrittenUrl(path, queryString, theme);
		}
	}

	public class SingleHubLocation : HubLocation
	{
		public SingleHubLocation(string path,
			string physicalPath,
			string themeDirectory,
			bool exclude,
			string applicationType)
			: base(path, physicalPath, themeDirectory, exclude, applicationType) { }

		public override string GetReWrittenUrl(System.Web.HttpContext context, string path, string queryString)
		{
			// This puts the default application key after the location path. With Path "/hubs/"
			// and path "/hubs/default.aspx", the result is "/hubs/" + key + "/default.aspx".
			path = String.Format("{0}{1}{2}", this.Path, HubConfiguration.Instance().DefautApplicationKey, path.Substring(this.Path.Length - 1));
			return base.GetReWrittenUrl(context, path, queryString);
		}
	}
}
