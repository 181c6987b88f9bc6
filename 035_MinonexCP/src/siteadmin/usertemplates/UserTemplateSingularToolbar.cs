/*
 * Toolbar for a single user template, offering edit, suspend or activate, and remove. The
 * constructor keeps the plan and builds a planDefID query string that the edit link and the
 * post-save redirect both reuse. OnInit picks suspend or activate from the current enabled flag,
 * and OnToolbarCommand routes the clicked command to a method that calls the provisioning engine
 * and then redirects.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.siteadmin.usertemplates
{
	/// <summary>
    /// The toolbar for user template 
	/// </summary>
	public class UserTemplateSingularToolbar : IEToolbar
    {
		string _param = null;
		private UserPlanInfo _planInfo = null;
		private PlanDefKey _planDefID;

        public UserTemplateSingularToolbar(UserPlanInfo info)
        {
            MenuPosition = IEToolbar.Position.Left;
			NeedSeparator = true;
			ToolbarCommand += new CommandEventHandler(OnToolbarCommand);
			_planInfo = info;
			_planDefID = info.UserPlan.PlanDefID;
			// For example, a plan definition with ID 7 gives "?planDefID=7".
			_param = String.Format("?planDefID={0}", ((Key)info.UserPlan.PlanDefID).ID);
        }

        protected override void OnInit(EventArgs e)
        {
			AddItem(_("MSGID_31"), "edit_user_template.aspx" + _param, "edit");
			if (_planInfo.UserPlan.Enabled) {
                AddItem(_("MSGID_188"), "suspend");
            } else {
                AddItem(_("MSGID_407"), "activate");
            }
			AddItem(_("MSGID_22"), "remove");
		}

		private void OnToolbarCommand(object sender, CommandEventArgs e)
        {
            // Commands other than activate, suspend and remove are ignored here.
            switch (e.CommandName)
            {
                case "activate":
                    SuspendResumePlan(true, _("MSGID_1070"));
                    break;
                case "suspend":
                    SuspendResumePlan(false, _("MSGID_985"));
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
                IProvEngine PE = ConnectionManager.CurrentProvEngine();
				PE.DeleteUserTemplate(_planDefID);
                // After a successful delete the page goes back to the template list; on failure it
                // stays and shows the error.
                Context.Response.Redirect("list_user_templates.aspx", false);
			}
            catch (Exception ex)
            {
				Page.SetErrorMessage(_("MSGID_180"), ex);
			}
		}

        protected void SuspendResumePlan(bool enabled, string errorMsg)
        {
            try
            {
				// The flag is changed on the held plan object before saving, and the whole info
				// object is sent back to the engine.
				_planInfo.UserPlan.Enabled = enabled;
                IProvEngineConn PE = ConnectionManager.CurrentProvEngine();
				PE.SetUserTemplateInfo(_planInfo);
                Context.Response.Redirect("overview_user_template.aspx" + _param);
            }
            catch (Exception ex)
            {
                Page.SetErrorMessage(errorMsg, ex);
            }
		}

	}
}
