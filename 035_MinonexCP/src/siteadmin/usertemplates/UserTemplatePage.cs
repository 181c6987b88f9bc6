namespace Minonex.CP.siteadmin.usertemplates
{
	using System;
	using System.Web.UI.HtmlControls;
	using Minonex.Lib.UI.Layout;
	using Minonex.Lib.UI.FormTable;
	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP.Lib.Pages;
	using Minonex.Controls.SiteTree;

	/// <summary>
	/// UserTemplatePage.
	///   Inherites from SiteAdminPage.
	/// </summary>
	public class UserTemplatePage : SiteAdminPage
	{
		#region Instance Functions

		/// <summary>
		/// Resolves the selected plan before base initialisation, so PlanID is set by the time
		/// derived pages build their controls.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			try
			{
				// A planDefID in the request takes precedence over the plan remembered in the
				// login data.
				if(Request["planDefID"] != null)
				{
					PlanID = Int32.Parse(Request["planDefID"]);
					// The plan name is refreshed only when the requested plan differs from the
					// remembered one, so PlanInfo is loaded just on a change.
					if(Globals.LoginLevelData["SelectedPlanID"] == null ||
						(int)Globals.LoginLevelData["SelectedPlanID"] != PlanID)
					{
						Globals.LoginLevelData["SelectedPlanID"] = PlanID;
						Globals.LoginLevelData["SelectedPlanName"] = PlanInfo.Plan.Name;
					}
				}
				else
				{
					// With no planDefID, this cast throws if no plan was ever selected, because
					// the stored value is then null; FormatException is the only exception caught.
					PlanID = (int)Globals.LoginLevelData["SelectedPlanID"];
				}
			}
			catch(FormatException)
			{
				// cannot log here as there is not logger available
			}

			Load += new System.EventHandler(this.Page_Load);
			base.OnInit( e );
		}

		/// <summary>
		/// Initialize base class variables for child classes.
		/// </summary>
		private void Page_Load(Object sender, EventArgs e)
		{
			// Page data is loaded only on the first request, so a postback keeps the values the
			// user entered instead of reloading them.
			if(!Page.IsPostBack)
			{
				EnsureChildControls();
				InitializePageData();
			}
		}

		/// <summary>
		/// Initialize data for this page before second rendering
		/// </summary>
		protected virtual void InitializePageData()
		{
			//Empty Placeholder method implemented in derived class
		}

		/// <summary>
		/// Render only the contents of the Canvas.
		/// </summary>
		protected virtual void RenderCanvas()
		{
            //Empty Placeholder method implemented in derived class
		}

        protected Minonex.WVH.UserPlanInfo PlanInfo
		{
			get 
            {
                // Cached under the fixed key "planID", not under the plan number, so the cache
                // gives no separation by plan ID.
                if (_PlanInfo == null)
                {
                    object o = GetFromCache("planID");

                    if (o != null)
                    {
                        _PlanInfo = (UserPlanInfo)o;
                    }
                    else
                    {
                        _PlanInfo = (UserPlanInfo) ProvEngine.GetUserTemplateInfo(new PlanDefKey(PlanID));
                        AddToCache("planID", _PlanInfo);
                    }
                }

                return _PlanInfo;
                 
            }
		}

		#endregion Instance Functions

		#region Instance Variables

        private UserPlanInfo _PlanInfo;

		/// <summary>
		/// PlanID of the selected user template.
		/// </summary>
		protected int PlanID = -1;

		#endregion Instance Variables

		#region Instance Properties

		public override void RenderForm() 
		{
			try 
			{
				// Any exception from a derived canvas is shown as an error message instead of
				// failing the whole page.
				RenderCanvas();
			} 
			catch (Exception ex) 
			{
				SetErrorMessage(ex);
			}
		}
        
		#endregion Instance Properties

	}//class UserTemplatePage
}//namespace Minonex.CP.siteadmin.usertemplates
