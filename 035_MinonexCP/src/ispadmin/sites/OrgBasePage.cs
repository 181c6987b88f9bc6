namespace Minonex.CP.ispadmin.sites
{
	using System;
	using Minonex.WVH;
	using Minonex.CP.Lib;

	/// <summary>
	/// The ISP administrator's pages of one organization: its name comes as siteName in the address (and
	/// is kept for the following pages); the page builds its content in RenderCanvas and fills it on the
	/// first request in InitializePageData.
	/// </summary>
	public class OrgBasePage : ISPAdminPage
	{
		private SiteInfo _siteInfo;

		protected string SiteName
		{
			get { return Globals.LoginLevelData["SiteName"] as string; }
		}

		protected override void ReadQueryString()
		{
			base.ReadQueryString();
			if (Request.QueryString["siteName"] != null)
				Globals.LoginLevelData["SiteName"] = Request.QueryString["siteName"];
		}

		/// <summary>The organization with its services, asked of the engine once per request.</summary>
		protected SiteInfo SiteInfo
		{
			get
			{
				if (_siteInfo == null)
				{
					if (SiteName == null)
						throw new InternalErrorException(_("MSGID_266"));
					_siteInfo = ProvEngine.GetSiteInfo(new OUKey(SiteName));
				}
				return _siteInfo;
			}
		}

		protected virtual void InitializePageData()
		{
		}

		protected virtual void RenderCanvas()
		{
		}

		public override void RenderForm()
		{
			RenderCanvas();
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!IsPostBack)
			{
				EnsureChildControls();
				InitializePageData();
			}
			base.OnLoad(e);
		}
	}
}
