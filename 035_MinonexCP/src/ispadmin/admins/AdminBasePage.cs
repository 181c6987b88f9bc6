/*
 * Base page for admin pages. It picks up the admin name and full name from the query string or
 * from login-level storage, remembers where to return to, and runs the subclass hooks. On init
 * ReadQueryString runs first. On the first, non-postback load the referrer is stored as ReturnUrl,
 * and InitializePageData runs unless RenderForm has recorded a failure from RenderCanvas.
 * AdminInfo loads the admin's user record on demand and caches it for the life of the instance.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.Configuration;
using Minonex.CP.Lib;
using Connection = Minonex.CP.ConnectionManager;
using Minonex.WVH;
using Minonex.CP;

namespace Minonex.CP.ispadmin.admins
{
	public class AdminBasePage : Minonex.CP.Lib.ISPAdminPage
	{
		protected string AdminName = "";
		protected string AdminFullName = "";
		protected string DefaultReturnUrl = Minonex.CP.Lib.Globals.ApplicationPath;
		/// <summary>
		/// Query string values are written into Globals.LoginLevelData first, so a name given once
		/// is still used on later requests that omit it; the fields are then read back from that
		/// store.
		/// </summary>
		protected virtual void ReadQueryString()
		{
			if (Request.QueryString["AdminName"] != null)
				Globals.LoginLevelData["AdminName"] = Request.QueryString["AdminName"];
			AdminName = Globals.LoginLevelData["AdminName"] as string;

			if (Request.QueryString["AdminFullName"] != null)
				Globals.LoginLevelData["AdminFullName"] = Request.QueryString["AdminFullName"];
			AdminFullName = Globals.LoginLevelData["AdminFullName"] as string;
		}
		
		protected override void OnInit(EventArgs e)
		{
			// Runs before base.OnInit, so AdminName and AdminFullName are already set when the
			// base initialisation runs.
			ReadQueryString();
			base.OnInit(e);
		}

		private bool _error;

		protected override void OnLoad(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				// UrlReferrer can be null, in which case the ReturnUrl getter falls back to
				// DefaultReturnUrl; storing the value in ViewState keeps the original referrer
				// across postbacks.
				ReturnUrl = Request.UrlReferrer;
				EnsureChildControls();

				// _error is set by RenderForm when RenderCanvas throws, and data loading is
				// skipped in that case.
				if(!_error)
				{
					InitializePageData();
				}
			}

			base.OnLoad(e);
		}

		protected virtual void InitializePageData()
		{
		}

		protected virtual void RenderCanvas()
		{
		}

		public override void RenderForm()
		{
			try
			{
				RenderCanvas();
			}
			catch(Exception ex)
			{
				// The exception is shown as an error message, and the page content is replaced
				// with an empty Html.
				_error = true;
				SetErrorMessage(ex);
				this.SetHtml(new Html());
			}		
		}

		protected virtual Uri ReturnUrl
		{
			get
			{
				Uri uri = ViewState["ReturnUrl"] as Uri;
				if(uri == null)
				{
					// Resolves DefaultReturnUrl against the current request URL, so a relative
					// application path becomes an absolute URI.
					return new Uri(Request.Url, DefaultReturnUrl);
				}

				return uri;
			}

			set
			{
				ViewState["ReturnUrl"] = value;
			}
		}

		private UserInfo _AdminInfo;

		protected UserInfo AdminInfo
		{
			get
			{
				// The record is looked up once and cached. A missing admin throws
				// InternalErrorException with a localised message that contains AdminName; a found
				// one refreshes AdminFullName in both the field and LoginLevelData.
				if(_AdminInfo == null)
				{
					IProvEngineConn conn = Connection.CurrentProvEngine();
					_AdminInfo = conn.GetAdminUserInfo(new UserKey(AdminName));
					if(_AdminInfo == null)
					{
						string errMsg = String.Format(_("MSGID_372"), AdminName);
						throw new InternalErrorException(errMsg);
					}
					AdminFullName = _AdminInfo.User.FullName;
					Globals.LoginLevelData["AdminFullName"] = AdminFullName;
				}

				return _AdminInfo;
			}
		}
	}
}
