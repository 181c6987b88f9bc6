/*
 * Emits a stylesheet reference, either by handing it to the page head during PreRender when
 * Enqueue is true or by writing a link tag itself in Render otherwise. Href decides the URL. While
 * a theme preview is active it gets a cache-busting query; otherwise, when
 * EnableFileDateVersioning is set, it gets a file-date version. When Href yields an empty string,
 * Render instead writes an inline rule that sizes the body font from the current user's profile.
 */
#pragma warning disable 1591

using System;
using System.Web;
using CommunityServer.Components;
using System.Web.UI;
using System.ComponentModel;

namespace CommunityServer.Controls
{
	public class Style : Control
	{
		/// <summary>
		/// {0} takes the HTML-encoded URL and {1} the Media value.
		/// </summary>
		private const string linkFormat =
			"<link rel=\"stylesheet\" href=\"{0}\" type=\"text/css\" media=\"{1}\" />";

		/// <summary>
		/// The doubled braces are literal braces for string.Format; {0} takes the percentage built
		/// by ResolveFontSize.
		/// </summary>
		private const string userStyleFormat =
			"<style type=\"text/css\"> body {{ font-size: {0}; }} </style>";

		[DefaultValue("screen")]
		public virtual string Media
		{
			get { var o = ViewState["Media"]; return ((o != null) ? (string) o : "screen"); }
			set { ViewState["Media"] = value; }
		}

		public virtual string Href
		{
			get
			{
				var o = (string)ViewState["Href"];

				return o != null
					? (o.StartsWith("/") || o.StartsWith(".") || o.StartsWith("~") || o.StartsWith("http://"))	
						? ResolveUrl(o)
							: ResolveUrl(Globals.GetSkinPath() + "/Style/" + o)
							: "";		}
			set { ViewState["Href"] = value; }
		}

		public virtual StyleRelativePosition RelativePosition
		{
			get { var o = ViewState["RelativePosition"]; return (o != null) ? (StyleRelativePosition)o : StyleRelativePosition.Bottom; }
			set { ViewState["RelativePosition"] = value; }
		}

		public virtual bool Enqueue
		{
			get
			{
				var o = ViewState["Enqueue"];
				// The stored value is parsed from its string form, so an unset value reads as
				// false.
				return (o != null && Boolean.Parse(o.ToString()));
			}
			set { ViewState["Enqueue"] = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			if (Enqueue)
			{
				var context = CSContext.Current;

				var url = Href;
				
				// provides an override to ensure css file never pulls from a cache (for previewing purposess)
				if (EnsureNotCachedOnPreview && context.ThemePreviewCookie.IsPreviewingAny())
				{
					// Appending the current tick count as varyby gives each request a distinct
					// URL. File date versioning is not applied on this queued path.
					url = CSControlUtility.Instance().ApplyUrlModification(url, "varyby=" + DateTime.Now.Ticks, String.Empty);
				}

                if (!Globals.IsNullorEmpty(url))
				{
					Head.AddStyle(url, this.Media, context.Context, this.RelativePosition);
				}
			}
		}

		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			if (Enqueue)
			{
				// Queued controls were passed to Head.AddStyle in OnPreRender and write no markup
				// of their own.
				return;
			}

			if (!Globals.IsNullorEmpty(Href))
			{
				var resolvedHref = Href;

				// provides an override to ensure css file never pulls from a cache (for previewing purposess)
				if (EnsureNotCachedOnPreview && CSContext.Current.ThemePreviewCookie.IsPreviewingAny())
				{
					resolvedHref = CSControlUtility.Instance().ApplyUrlModification(resolvedHref, "varyby=" + DateTime.Now.Ticks, String.Empty);
				}
				else if (EnableFileDateVersioning)
				{
					// Reached only when preview cache-busting does not apply.
					resolvedHref = CSControlUtility.Instance().ApplyFileDateToUrl(Href, Context);
				}

				writer.Write(linkFormat, Globals.EnsureHtmlEncoded( resolvedHref), Media);
			}
			else if (Href == string.Empty)
			{
				var context = CSContext.Current;
				if (!context.User.IsAnonymous)
					writer.Write(userStyleFormat, ResolveFontSize(context.User.Profile.FontSize));
				else
					writer.Write(userStyleFormat, ResolveFontSize(0));
			}
		}

		protected string ResolveFontSize(int size)
		{
			// Each profile step adds 15 points to an 84% base: 0 gives "84%", 1 gives "99%", 2
			// gives "114%".
			size *= 15;

			return (84 + size) + "%";
		}

		/// <summary>
		/// Should calls to this CSS file avoid using a cached response when a previewed theme is live (for theme preview purposes)
		/// </summary>
		public bool EnsureNotCachedOnPreview
		{
			get { object o = ViewState["EnsureNotCachedOnPreview"]; return (o != null) ? (bool)o : false; }
			set { ViewState["EnsureNotCachedOnPreview"] = value; }
		}

		/// <summary>
		/// Should a file modified date versioning string be added to CSS links
		/// </summary>
		public bool EnableFileDateVersioning
		{
			get { object o = ViewState["EnableFileDateVersioning"]; return (o != null) ? (bool)o : false; }
			set { ViewState["EnableFileDateVersioning"] = value; }
		}
	}
}
