/*
 * A location that resolves every matched URL to a theme page named after the current site theme,
 * inside this location's theme directory.
 */
using CommunityServer.Components;
using CommunityServer.Urls;

namespace CommunityServer.Components
{
	public class CSLocation : Location
	{
		public CSLocation(string path, string physicalPath, string themeDir, bool exclude, string applicationType)
			: base( path, physicalPath, themeDir, exclude, applicationType)
		{

		}

		public override CommunityServer.Urls.ThemePage ThemePage(ReWrittenUrl url)
		{
			return new CommunityServer.Urls.ThemePage { Name = CSContext.Current.SiteTheme, Directory = this.ThemeDirectory };
		}
	}
}
