/*
 * Image controls that resolve their image and description URLs when the values are assigned. At
 * pre-render they fill the alternate text and tooltip from resource strings or from plain text
 * held in view state. The theme variant resolves URLs against the current theme before the base
 * resolution runs.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Diagnostics.CodeAnalysis;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class Image : System.Web.UI.WebControls.Image
    {
		public override string ImageUrl
		{
			get { return base.ImageUrl; }
			// ResolveUrl runs on assignment, so the stored value is already resolved; an
			// app-relative path such as ~/a.png becomes a path under the application.
			set { base.ImageUrl = this.ResolveUrl(value); }
		}

		public override string DescriptionUrl
		{
			get { return base.DescriptionUrl; }
			set { base.DescriptionUrl = this.ResolveUrl(value); }
		}

		public virtual string AlternateTextResourceName
		{
			get { return this.ViewState["AlternateTextResourceName"] as string ?? string.Empty; }
			set { this.ViewState["AlternateTextResourceName"] = value; }
		}

		public virtual string AlternateTextResourceFile
		{
			get { return this.ViewState["AlternateTextResourceFile"] as string ?? string.Empty; }
			set { this.ViewState["AlternateTextResourceFile"] = value; }
		}

		public virtual string TitleText
		{
			get { return this.ViewState["TitleText"] as string ?? string.Empty; }
			set { this.ViewState["TitleText"] = value; }
		}

		public virtual string TitleResourceName
		{
			get { return this.ViewState["TitleResourceName"] as string ?? string.Empty; }
			set { this.ViewState["TitleResourceName"] = value; }
		}

		public virtual string TitleResourceFile
		{
			get { return this.ViewState["TitleResourceFile"] as string ?? string.Empty; }
			set { this.ViewState["TitleResourceFile"] = value; }
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

			// A non-empty resource name overwrites any AlternateText that was set directly.
			if (!string.IsNullOrEmpty(this.AlternateTextResourceName))
			{
				this.AlternateText = ResourceManager.GetString(this.AlternateTextResourceName, this.AlternateTextResourceFile);
			}

			// A title resource name wins over TitleText; with neither set, ToolTip is left as it
			// was.
			if (!string.IsNullOrEmpty(this.TitleResourceName))
			{
				this.ToolTip = ResourceManager.GetString(this.TitleResourceName, this.TitleResourceFile);
			}
			else if (!string.IsNullOrEmpty(this.TitleText))
			{
				this.ToolTip = this.TitleText;
			}
		}
    }

	public class ThemeImage : Image
	{
		public override string ImageUrl
		{
			get { return base.ImageUrl; }
			// The theme-resolved URL goes to the Image setter, which still applies ResolveUrl to
			// it before storing.
			set { base.ImageUrl = CSControlUtility.Instance().ResolveThemeUrl(value); }
		}

		public override string DescriptionUrl
		{
			get { return base.DescriptionUrl; }
			set { base.DescriptionUrl = CSControlUtility.Instance().ResolveThemeUrl(value); }
		}
	}
}
