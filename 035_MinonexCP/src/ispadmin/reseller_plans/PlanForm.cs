/*
 * Shows a reseller plan's details in a read-only form without buttons. OnInit adds name and
 * description rows, an enabled checkbox when the form was built with showState, and a sub-reseller
 * checkbox when N-level resellers are on. LoadForm then fills those rows from a ResellerPlanData
 * through SetFormProperties.
 */
using System;
using System.Collections;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.Lib.WVH;

namespace Minonex.CP.ispadmin.reseller_plans
{
    public class PlanForm : FormTable
    {
        protected bool _showState;

        public PlanForm(bool showState)
        {
            Mode = FormTableMode.View;
            HasButtons = false;
            // Decides, in both OnInit and LoadForm, whether the enabled row exists and is filled.
            _showState = showState;
        }

        protected override void OnInit(EventArgs e)
        {            
            Title = _("MSGID_1006");
            HasButtons = false;
            Rows.Add(new TextBoxRow("name", _("MSGID_1035"), FormTableFlags.Required, true));
            TextBoxRow textDescription = new TextBoxRow("description", _("MSGID_535"));
            textDescription.Rows = 3;
            Rows.Add(textDescription);
            if (_showState)
            {
                Rows.Add(new CheckBoxRow("enabled", _("MSGID_569"), Globals.LoginLevelData["IconPath"].ToString()));
            }
            if (ResellerAdminGlobals.HasNLevelResellers)
			{
				CheckBoxRow check = new CheckBoxRow("enableSubResellers", _("MSGID_196"), Globals.LoginLevelData["IconPath"].ToString());				
				Rows.Add(check);
				check.EmbeddedHelpMsg = _("MSGID_333BD0D9");
			}
        }

        public void LoadForm(ResellerPlanData resellerPlan)
        {
            if(resellerPlan != null)
            {
                // Keys must match the row names from OnInit and are added under the same
                // conditions as those rows. A null plan leaves the form unchanged.
                Hashtable table = new Hashtable();
                table.Add("name", resellerPlan.Name);
                table.Add("description", resellerPlan.Description);
                if (_showState)
                {
                    table.Add("enabled", resellerPlan.Enabled);
                }
                if (ResellerAdminGlobals.HasNLevelResellers)
			    {
                    table.Add("enableSubResellers", resellerPlan.EnableSubResellers);
                }
                SetFormProperties(table);
            }
        }
    }
}
