/*
 * Base page for reseller screens. `OnInit` reads the reseller name before the base initialization
 * runs, and saves it in login-level data so that later pages without the parameter keep the same
 * reseller. On first load, `OnLoad` stores the referrer as the return URL and builds the controls.
 * `RenderForm` wraps `RenderCanvas`: if it throws, the page sets `_error`, shows the message with
 * empty content, and `OnLoad` then skips `InitializePageData`. `ResellerInfo` is loaded lazily and
 * throws when the reseller cannot be found.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.CP.ispadmin.reseller
{
	public class ResellerBasePage : Minonex.CP.Lib.ISPAdminPage
	{
		/// <summary>The rights the pages that change a reseller's resources ask for.</summary>
		public const Minonex.WVH.SecondaryLoginRole RequiredRoles = Minonex.WVH.SecondaryLoginRole.ResellerAdmin;

		bool _error = false;
		protected string ResellerName = "";
		protected string DefaultReturnUrl = "overview.aspx";
		private Minonex.WVH.ResellerInfo _ResellerInfo;

		protected override void OnInit(EventArgs e)
		{
			ReadQueryString();
			base.OnInit (e);
		}
		protected virtual void ReadQueryString() 
		{
			if (Request.QueryString["resellerName"] != null) {
				// Only a present parameter replaces the stored reseller; otherwise the value saved
				// by an earlier request is used.
				Minonex.CP.Lib.Globals.LoginLevelData["selectedReseller"] = Request.QueryString["resellerName"];
			}			
			ResellerName = Minonex.CP.Lib.Globals.LoginLevelData ["selectedReseller"] as string;
		}
		protected virtual System.Uri ReturnUrl
		{
			get
			{
				System.Uri url = ViewState["ReturnUrl"] as System.Uri;
				if (url == null)
				{
					// Resolves relative to the current URL, so "overview.aspx" points into the
					// current page's folder.
					return new System.Uri (Request.Url, DefaultReturnUrl);
				}
				return url;
			}
			set
			{
				ViewState["ReturnUrl"] = value;
			}
		}
		protected override void OnLoad(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// The referrer can be null, and the `ReturnUrl` getter then falls back to
				// `DefaultReturnUrl`.
				ReturnUrl = Request.UrlReferrer;

				EnsureChildControls();
				if (!_error) 
				{
					InitializePageData();
				}
			}
			base.OnLoad(e);
		}
		protected virtual void InitializePageData()
		{ }

		protected virtual void RenderCanvas () {}
		public override void RenderForm ()
		{
			try
			{
				RenderCanvas ();
			}
			catch (Exception errorOccured)
			{
				_error = true;
				SetErrorMessage (errorOccured);
				SetHtml (new Minonex.Lib.UI.Html());
			}
		}

		protected Minonex.WVH.ResellerInfo RefreshResellerInfo ()
		{
			// Clearing the cached value makes the next read of `ResellerInfo` fetch it again.
			_ResellerInfo = null;
			return ResellerInfo;
		}
		protected Minonex.WVH.ResellerInfo ResellerInfo
		{
			get
			{
				if (_ResellerInfo == null) 
				{
					_ResellerInfo = ProvEngine.GetResellerInfo(new Minonex.WVH.OUKey(ResellerName));
					if (_ResellerInfo == null) 
					{
						throw new Minonex.WVH.InternalErrorException(_("MSGID_119"));
					}
				}
				return _ResellerInfo;
			}
		}
	}
}
