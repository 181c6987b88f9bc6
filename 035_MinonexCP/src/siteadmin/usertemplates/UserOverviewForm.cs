/*
 * Form showing a user template's name, description and enabled flag. LoadForm copies these from
 * the plan's UserPlan into the rows built in OnInit, matched by their names.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.siteadmin.usertemplates
{
	public class UserOverviewForm : FormTable
	{
        protected override void OnInit(EventArgs e)
        {
            Title = _("MSGID_1101");

            Rows.Add(new TextBoxRow("name", _("MSGID_1035")));
            Rows.Add(new TextBoxRow("description", _("MSGID_535")));
            Rows.Add(new CheckBoxRow("enabled", _("MSGID_992"), Globals.LoginLevelData["IconPath"].ToString()));
			
        }
        public void LoadForm(UserPlanInfo planInfo )
        {      
            // A null plan leaves the form without values instead of throwing.
            if (planInfo != null)
            {
                Hashtable userTemplateProps = new Hashtable();
                userTemplateProps["name"] = planInfo.UserPlan.Name;
                userTemplateProps["description"] = planInfo.UserPlan.Description;
                userTemplateProps["enabled"] = planInfo.UserPlan.Enabled;
                SetFormProperties(userTemplateProps);            
            }
        }
    }
}
