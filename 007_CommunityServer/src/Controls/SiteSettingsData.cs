using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// <para>
	///		Used to render information about site settings. 
	/// </para>
	///		<wiki-setting name="CommunityServer.Controls.SiteSettingsData.GetDefaultOutput" type="ControlDevelopment" update="true" getFromControlID="SiteSettingsData" />
	///	</summary>
	public class SiteSettingsData : ObjectDataBase
	{
		SiteSettings _siteSettings;

		/// <summary>
		/// Gets the hyperlink the rendered content is wrapped in.
		/// </summary>
		/// <returns>The hyperlink that the content is in.</returns>
		protected override HyperLink GetHyperLink()
		{
			HyperLink link = null;
			if (LinkTo != SiteSettingsLinkTo.Nothing)
			{
				SiteSettings siteSettings = this.DataSource as SiteSettings;
				if (siteSettings != null)
				{
					switch (LinkTo)
					{
						case SiteSettingsLinkTo.TermsOfService:
							if (!string.IsNullOrEmpty(siteSettings.TermsOfServiceUrl))
							{
								link = new HyperLink();
								link.NavigateUrl = siteSettings.TermsOfServiceUrl;
							}
							else
							{
								// With no terms URL configured, the whole control is hidden
								// instead of rendering unlinked text.
								this.Visible = false;
							}
							break;

					}


				}
			}
			return link;
		}

		/// <summary>
		/// Set or gets the data source to display the information from.
		/// </summary>
		public override object DataSource
		{
			get 
			{
				if (_siteSettings == null)
				{
					_siteSettings = CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings;
				}
				return _siteSettings;
			}
			set
			{
				if (value is SiteSettings)
					_siteSettings = value as SiteSettings;
				else
					throw new InvalidCastException("DataSource must be a valid SiteSettings object");
			}
		}

		/// <summary>
		/// Indicates what the text should link to.
		/// </summary>
		public SiteSettingsLinkTo LinkTo
		{
			// Defaults to Nothing, in which case no link is built.
			get { return (SiteSettingsLinkTo)((ViewState["LinkTo"]) ?? (SiteSettingsLinkTo.Nothing)); }
			set { ViewState["LinkTo"] = value; }
		}
	}

}
