/*
 * Control that writes a script tag for Src, adding the product version as a query value. It can
 * also add a tick-based value during theme preview or a file-date value. The finished URL is
 * HTML-encoded before it is written.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;
using System.ComponentModel;

namespace CommunityServer.Controls
{
    public class Script : Control
    {
		#region Properties

        const string srcFormat = "<script src=\"{0}\" type=\"text/javascript\"></script>";

        [
        DefaultValue("")
        ]
		public virtual string Src
		{
			get
			{
				if (this.ViewState["Src"] != null)
					return this.ViewState["Src"] as string;
				else
					return "";
			}
			set { this.ViewState["Src"] = value; }
		}

		/// <summary>
		/// Determines whether or not the script should include "varyby=ticks" to ensure it's not cached when previewing themes
		/// </summary>
		public bool EnsureNotCachedOnPreview
		{
			// Unset view state reads as false.
			get { return (bool)(this.ViewState["EnsureNotCachedOnPreview"] ?? false); }
			set { this.ViewState["EnsureNotCachedOnPreview"] = value; }
		}

		/// <summary>
		/// Enable/disable file date checksum versioning
		/// </summary>
		public bool EnableFileDateVersioning
		{
			get { return (bool)(this.ViewState["EnableFileDateVersioning"] ?? false); }
			set { this.ViewState["EnableFileDateVersioning"] = value; }
		}

		#endregion

        protected override void Render(HtmlTextWriter writer)
        {
			// An empty Src renders nothing at all.
			if (!string.IsNullOrEmpty(this.Src))
			{
				// Every rendered URL carries Version= followed by the product version, so the URL
				// differs between product versions.
				string source = CSControlUtility.Instance().ApplyUrlModification(this.ResolveUrl(Src), "Version=" + SiteStatistics.CommunityServerVersion.ToString(), string.Empty);

				//
				// Support for previewing themes
				//
				if(this.EnsureNotCachedOnPreview && CSContext.Current.ThemePreviewCookie.IsPreviewingAny())
				{
					// The current tick count makes the URL unique on each render while any theme
					// is being previewed; in that case file-date versioning is skipped even when
					// it is enabled.
					source = CSControlUtility.Instance().ApplyUrlModification(source, "varyby=" + DateTime.Now.Ticks.ToString(), string.Empty);
				}
				else if(this.EnableFileDateVersioning)
				{
					source = CSControlUtility.Instance().ApplyFileDateToUrl(source, this.Context);
				}

				// The URL is HTML-encoded before it is placed in the src attribute.
				writer.Write(srcFormat, Globals.EnsureHtmlEncoded(source));
			}
		}
	}


}
