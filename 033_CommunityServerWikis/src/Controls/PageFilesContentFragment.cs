/*
 * Adds a sidebar list of the files linked from the current wiki page's formatted body. URLs are
 * pulled out with a regex and de-duplicated. Only centralized file storage URLs, or resized-image
 * URLs rewritten to their cfs_file form, are kept. The list is cached under a key built from the
 * page ID, with CSCache.MinuteFactor passed for both duration arguments. Each file is rendered as
 * an HTML-encoded link inside a ul whose CSS class comes from the fragment's configuration.
 */
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Valbeto.DynamicConfiguration.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
	public class PageFilesContentFragment : ConfigurableContentFragmentBase
	{
		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[] { ApplicationType.Wiki, ApplicationType.ControlPanel };
		}

		public override void AddContentControls(System.Web.UI.Control control)
		{
			Page page = WikiControlUtility.Instance().GetCurrentPage(control);
			// Without a current page the fragment adds nothing.
			if (page == null)
				return;

			List<string> urls = CommunityServer.Components.CSCache<List<string>>.Get
				("PageFilesContentFragment:" + page.ID.ToString(),
				CommunityServer.Components.CSCache.MinuteFactor, 
				CommunityServer.Components.CSCache.MinuteFactor,
				delegate()
				{
					List<string> tmpUrls = new List<string>();
					foreach (Match match in CSRegex.PageFilesFindUrlsRegex().Matches(page.FormattedBody))
					{
						string url = match.Groups["url"].Value;
						if (!String.IsNullOrEmpty(url) && !tmpUrls.Contains(url))
						{
							// The check short-circuits: a centralized file URL is added unchanged.
							// Otherwise IsResizedImageUrl may replace url with its rewritten form
							// before it is added.
							if (CentralizedFileStorageProvider.IsCentralizedFileUrl(url) || IsResizedImageUrl(url, out url))
								tmpUrls.Add(url);
						}
					}
					return tmpUrls;
				});

			if (urls.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<ul");
				// The class attribute is written only when the configured value, which defaults to
				// "CommonSidebarList", is non-empty.
				if(!String.IsNullOrEmpty(GetStringValue("listCssClass", "CommonSidebarList")))
				{
					sb.Append(" class=\"");
					sb.Append(GetStringValue("listCssClass", "CommonSidebarList"));
					sb.Append("\"");
				}
				sb.Append(">");
				foreach(string url in urls)
				{
					// The link text is the decoded last path segment. For example, a URL ending in
					// "/report.pdf" shows the decoded form of "report.pdf".
					string fileName = Globals.UrlDecodeFileComponent(url.Substring(url.LastIndexOf("/") + 1));
					sb.Append("<li><a href=\"");
					sb.Append(url);
					sb.Append("\">");
					sb.Append(HttpUtility.HtmlEncode(fileName));
					sb.Append("</a></li>");
				}
				sb.Append("</ul>");
				control.Controls.Add(new LiteralControl(sb.ToString()));
			}
		}

		private bool IsResizedImageUrl(string url, out string outUrl)
		{
			// An app-relative "~" prefix is replaced with the application path so that a full URI
			// can be built.
			if (url.StartsWith("~")) url = Globals.ApplicationPath + url.Substring(1);
			try
			{
				Uri uri1 = new Uri(Globals.FullPath(url).ToLower());
				Uri uri2 = new Uri(Globals.FullPath(SiteUrls.Instance().UrlData.FormatUrl("resized_image", "")).ToLower());
				// Both URLs are lowercased, so host and path-prefix matching against the
				// resized_image base is case-insensitive. On a match, the cfs_file URL is built
				// from the part starting at "__key/".
				if (uri1.Host == uri2.Host && uri1.PathAndQuery.StartsWith(uri2.PathAndQuery))
				{
					outUrl = SiteUrls.Instance().UrlData.FormatUrl("cfs_file", url.Substring(url.IndexOf("__key/")));
					return true;
				}
				outUrl = url;
				return false;
			}
			catch
			{
				// Any exception, such as a malformed URI or a URL without "__key/" making
				// Substring fail, yields an empty URL and false, so the file is left out.
				outUrl = string.Empty;
				return false;
			}
		}

		public override string FragmentName
		{
			get { return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_WikiPageFiles_Title")); }
		}

		public override string FragmentDescription
		{
			get { return ResourceManager.GetString("CF_WikiPageFiles_Description"); }
		}

		public override PropertyGroup[] GetPropertyGroups()
		{
			PropertyGroup[] groups = new PropertyGroup[]{
								new PropertyGroup( "displayOptions", ResourceManager.GetString( "Options" ), 1 ),
								new PropertyGroup( "group2", ResourceManager.GetString( "Style" ), 2 )
							};

			// The property keys "fragmentTitle" and "listCssClass" must match the keys that
			// FragmentName and AddContentControls read through GetStringValue.
			groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_WikiPageFiles_Title")));
			Property prop;

			prop = new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1, "CommonSidebarList");
			prop.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
			groups[1].Properties.Add(prop);

			return groups;
		}
	}
}
