/*
 * Base page for reseller plan pages. ReadQueryString runs in OnInit and keeps the plan definition
 * ID in LoginLevelData, so later requests can leave it out. On the first load, OnLoad builds the
 * child controls, stores the plan name for display and calls InitializePageData. RenderForm calls
 * RenderCanvas and turns any exception into an error message. PlanInfo loads the plan lazily, once
 * per page instance, checking a cache first.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;

using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.reseller_plans
{
    public class ResellerTemplatePage : ISPAdminPage
    {
        protected int PlanID=-1;
        private ResellerPlanInfo _PlanInfo;

        protected override void OnInit(EventArgs e)
        {
            ReadQueryString();
            base.OnInit(e);
        }
        protected virtual void ReadQueryString()
        {
            try
            {
                if (Request.QueryString["planDefID"] != null)
                {
                    // A non-numeric value is swallowed by the catch below, leaving any earlier
                    // stored ID in place.
                    Globals.LoginLevelData["planDefID"] = Int32.Parse(Request.QueryString["planDefID"]);
                }
            }
            catch (FormatException)
            { }
            // Needs an ID from this or an earlier request; unboxing a missing entry throws.
            PlanID = (int)Minonex.CP.Lib.Globals.LoginLevelData["planDefID"];
        }

        protected override void OnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Builds the canvas first, so subclasses' forms exist when InitializePageData
                // fills them.
                EnsureChildControls();
                Minonex.CP.Lib.Globals.LoginLevelData["ResellerPlanName"] = PlanInfo.ResellerPlan.Name;
                InitializePageData();
            }
            base.OnLoad(e);
        }
        
        protected virtual void InitializePageData()
        {
        }
        
        protected virtual void RenderCanvas()
        {
        }
        
        protected ResellerPlanInfo PlanInfo
        {
            get
            {
                if (_PlanInfo == null)
                {
                    // Checks the cache under the fixed key "planID" before asking the engine; a
                    // plan fetched from the engine is stored there for later calls.
                    object o = GetFromCache("planID");
                    if (o != null)
                    {
                        _PlanInfo = (ResellerPlanInfo)o;
                    }
                    else
                    {
                        _PlanInfo = ProvEngine.GetResellerTemplateInfo(new PlanDefKey(PlanID));
                        AddToCache("planID", _PlanInfo);
                    }
                }
                return _PlanInfo;
            }
        }

        public override void RenderForm()
        {
            try
            {
                RenderCanvas();
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex);
            }
        }
    }
}
