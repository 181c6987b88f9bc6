/*
 * Shows a read-only overview of one reseller. RenderCanvas picks the form: when the working domain
 * names this reseller (case ignored), the reseller is viewing itself and gets only the
 * contact-info form, with the top toolbar removed. Otherwise the full form with the reseller's
 * services is used. InitializePageData then fills that form and stores the reseller name for
 * display.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

using Minonex.CP.Lib;
using Minonex.CP.ispadmin;
using Minonex.CP.services;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.reseller
{
    public class overview : ResellerBasePage
    {
        private EditResellerForm _reseller_form;
        private bool _owner_view;

        protected override void RenderCanvas()
        {
            SetDiveInToolbar(new SingularToolbar(ResellerInfo));

            Html output = new Html();
            _owner_view = Globals.WorkingDomain.ToLower() == ResellerName.ToLower();
            if(_owner_view)
            {
                _reseller_form = new EditResellerContactInfoForm();
                TopToolBar = null;
                HasTopToolBar = false;
            }
            else
            {
                _reseller_form = new EditResellerForm(ResellerInfo.Services);
            }
            // Inform mode with buttons turned off makes the form display-only.
            _reseller_form.Mode = FormTableMode.Inform;

            HelpId = "overview_reseller";
            _reseller_form.HasButtons = false;

            output += _reseller_form;

            SetHtml(output);
        }

        protected override void InitializePageData()
        {
            // _reseller_form exists only after RenderCanvas, so this must run after it.
            _reseller_form.LoadForm(ResellerInfo);

            // Set the Reseller name for display
            Globals.LoginLevelData["ResellerName"] = ResellerInfo.Reseller.Name;
        }
    }
}
