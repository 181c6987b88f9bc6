/*
 * Toolbar for a single reseller plan; it offers edit, suspend or activate, and remove to marketing
 * users only. Commands come back through OnToolbarCommand. It either deletes the plan and returns
 * to the list, or flips the plan's Enabled flag, saves it and reloads the overview. Failures are
 * shown as page error messages.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.Messages;

namespace Minonex.CP.ispadmin.reseller_plans
{
    public class ResellerTemplateSingularToolbar : IEToolbar
    {
		string _param;
        private ResellerPlanInfo _planInfo;
        private PlanDefKey _planDefID;

        public ResellerTemplateSingularToolbar(ResellerPlanInfo info)
		{
			MenuPosition = IEToolbar.Position.Center;
			NeedSeparator = true; 
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			_planInfo = info;
			_planDefID = info.ResellerPlan.PlanDefID;
			// For example, plan definition ID 42 gives "?planDefID=42", which is appended to the
			// edit and overview links.
			_param = string.Format("?planDefID={0}", _planDefID.ID);
		}

		protected override void OnInit(EventArgs e)
		{
			if(Globals.IsMarketing)
			{
				AddItem(_("MSGID_31"), "edit_reseller_template.aspx" + _param,"edit");
				// Only one of suspend and activate is offered, chosen by the plan's current state.
				if(_planInfo.ResellerPlan.Enabled)
				{	
					AddItem(_("MSGID_552"),"suspend");
				}
				else
				{
					AddItem(_("MSGID_947"),"activate");
				}
				AddItem(_("MSGID_22"),"remove");
			}
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "activate":
					// Each message is the one shown if that change fails.
					SuspendResumePlan(true,_("MSGID_1070"));
					break;
				case "suspend":
					SuspendResumePlan(false,_("MSGID_985"));
					break;
				case "remove":
					RemovePlan();
					break;
			}
		}

        private void RemovePlan()
        {
            try
            {
                IProvEngine pe = ConnectionManager.CurrentProvEngine();
	            pe.DeleteResellerTemplate(_planDefID);
	            // Passing false lets the current response finish instead of ending it at once.
	            Context.Response.Redirect("list.aspx",false);
            }
            catch(Exception e)
            {
                Page.SetErrorMessage(_("MSGID_180"), e);
            }
        }

        protected void SuspendResumePlan(bool enabled, string errorMsg)
        {
            try
            {
                // Sets the flag on the plan info passed to the constructor, then saves that object
                // through the engine.
                _planInfo.ResellerPlan.Enabled = enabled;
                IProvEngineConn pe = ConnectionManager.CurrentProvEngine();
                pe.SetResellerTemplateInfo(_planInfo);
                Context.Response.Redirect("overview.aspx" + _param);
            }
            catch(Exception e)
            {
                Page.SetErrorMessage(errorMsg, e);
            }
        }
	}
}
