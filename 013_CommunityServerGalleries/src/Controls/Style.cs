/*
 * Writes the gallery's stylesheet links into the page: the theme's style.css always, then, only
 * when themes are enabled, the secondary sheet and the gallery's custom CSS, in that order so
 * later sheets win in the cascade. Nothing is written when no gallery matches the current
 * application key.
 */
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
	public class Style : System.Web.UI.Control
	{
		private static string styleFormat = "<link rel=\"stylesheet\" href=\"{0}\" type=\"text/css\" media=\"{1}\" />";

		protected GalleryConfiguration GalleryConfig = null;

		public Style()
		{
			GalleryConfig = GalleryConfiguration.Instance();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			Gallery gallery = Galleries.GetGallery(CSContext.Current.ApplicationKey);
			if(gallery != null)
			{
				writer.WriteLine(styleFormat, CSSPath(gallery.Theme, "style.css"),  "screen");
				
				// time to see if we're overriding the css
				if (GalleryConfig.EnableThemes && gallery.SecondaryCSS != null)
				{
					writer.WriteLine(styleFormat, CSSPath(gallery.Theme, gallery.SecondaryCSS),  "screen");
				}

				// only if the theme is actually set and not just a placeholder set as a template
				if (GalleryConfig.EnableThemes &&  gallery.CSSOverride != null)
				{
					 writer.WriteLine(styleFormat , GalleryUrls.Instance().CustomCSS(gallery.ApplicationKey),  "screen");
				}
			}
		}

		protected string CSSPath(string theme, string fileName)
		{
			// A null theme or disabled themes fall back to DefaultTheme; the path is ThemeLocation
			// + theme + "/style/" + fileName, resolved to a client URL.
			if(theme == null || !GalleryConfig.EnableThemes)
			{
				theme = GalleryConfig.DefaultTheme;
			}
			string path = string.Format("{0}{1}/style/{2}", GalleryConfig.ThemeLocation, theme, fileName);
			return base.ResolveUrl(path);
		}
	}
}
