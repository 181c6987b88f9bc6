using System.IO;
using System.Web;
using Minonex.CP.Lib;

namespace Minonex
{
	/// <summary>
	/// Finds the branding files (style sheet, banner, logo) of the panel's levels. They are kept in the web
	/// application's "brandingfiles" folder: the ISP's in isp/, a site's own ones in org/&lt;site&gt;/; a file
	/// type is named after the level and kind ("OrganizationCss" is OrganizationCss.css). A site without its
	/// own file gets the ISP's.
	/// </summary>
	public class BrandingHelper
	{
		private static BrandingHelper instance = new BrandingHelper();

		public static BrandingHelper getInstance()
		{
			return instance;
		}

		/// <summary>The URL of the branding file of the given type for the current site (args: unused name parts of the caller).</summary>
		public string GetBrandingFile(string[] args, string fileType)
		{
			string file = fileType + (fileType.EndsWith("Css") ? ".css" : ".gif");
			string root = HttpRuntime.AppDomainAppVirtualPath;
			root = (root == null ? "" : root.TrimEnd('/')) + "/brandingfiles/";
			string site = fileType.StartsWith("Organization") ? Globals.WorkingDomain : null;
			if (site != null && site != "")
			{
				string own = "org/" + site + "/" + file;
				if (File.Exists(Path.Combine(Path.Combine(Globals.ExactApplicationPath, "brandingfiles"), own.Replace('/', Path.DirectorySeparatorChar))))
					return root + own;
			}
			return root + "isp/" + file;
		}
	}
}
