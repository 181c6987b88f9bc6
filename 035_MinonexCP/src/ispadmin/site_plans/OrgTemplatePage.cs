using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.CP.common;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.site_plans
{
	/// <summary>
	/// A base class that is used for organization plan templates.  It wraps the renderform
	/// in a try catch.
	/// </summary>
	public class OrgTemplatePage : ISPAdminPage
	{
		protected int PlanID = -1;
		private SitePlanInfo _PlanInfo;
		/// <summary>
		/// Reads the requests query string to try and find the orgplan id.  If it finds one the
		/// plan id will be used for the site template
		/// </summary>
		protected override void OnInit(EventArgs e) 
		{
			// The plan ID is read before the load handler runs, so PlanInfo always sees the
			// current plan.
			ReadQueryString();
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
		protected virtual void ReadQueryString()
		{
			try 
			{
				if(Request.QueryString["planDefID"] != null) 
				{
					// A non-numeric planDefID is ignored and the plan stored earlier in the
					// login-level data is kept.
					Globals.LoginLevelData["planDefID"] = Int32.Parse(Request.QueryString["planDefID"]);
				}
			}
			catch(FormatException) {}
			// Throws if no planDefID was ever stored, since the unboxing cast cannot take null.
			PlanID = (int)Globals.LoginLevelData["planDefID"];
		}

		/// <summary>
		/// The page load callback which initializes the data on a non-post-back
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
			// Data is filled only on first load so posted-back values are not overwritten.
			if (!Page.IsPostBack)
			{
				EnsureChildControls();
				Globals.LoginLevelData["OrgPlanName"] = PlanInfo.SitePlan.Name;
				InitializePageData();
			}
		}
		protected virtual void InitializePageData()
		{
		}
		protected virtual void RenderCanvas()
		{
		}
		protected SitePlanInfo PlanInfo
		{
			get 
			{
				if (_PlanInfo==null) 
				{
					// The cache key is fixed, so a cached plan is reused even after planDefID
					// changes in the query string.
					object iObject = GetFromCache("planID");
					if (iObject != null)
					{
						_PlanInfo = (SitePlanInfo) iObject;
					}
					else
					{
						_PlanInfo = ProvEngine.GetSiteTemplateInfo(new PlanDefKey(PlanID));
						AddToCache("planID", _PlanInfo);
					}
				}
				return _PlanInfo;
			}
		}

		#region Content for logo, page title, tabs, ...
							
		public override void RenderForm()
		{
			try 
			{
				// Any failure while building the page is shown as an error message instead of an
				// unhandled exception.
				RenderCanvas();
			}
			catch(Exception ex)
			{
				SetErrorMessage(ex);
			}
		}

		#endregion Content for logo, page title, tabs, ...
		
	}//end class
}//end namespace
