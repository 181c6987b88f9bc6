/*
 * Shows the reseller usage dashboard. RenderForm asks the current provisioning engine for reseller
 * capacity and the usage summary and wraps them in a usage summary table, and OnLoad fills that
 * table on the first request only.
 */
using System;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP;
using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.appliance
{
    using Minonex.WVH;
    using Minonex.Lib.UI.Fliplist;
    using Minonex.Lib.WVH;
    using Minonex.CP.ispadmin.usage;

    public class DashboardPage : ISPAdminPage
    {
        private UsageSummaryTable _utbl;

        protected override void OnLoad(EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Call this to create the controls
                EnsureChildControls();
                // _utbl is only assigned in RenderForm, so this call depends on
                // EnsureChildControls having caused RenderForm to run; on postbacks the table is
                // not reloaded here.
                _utbl.LoadForm();
            }
            base.OnLoad( e );
        }
        
		public override void RenderForm()
        {
            IProvEngineConn notepad = ConnectionManager.CurrentProvEngine();
			bool showSubResellerQuota = ResellerAdminGlobals.SubResellersEnabled;

			ResellerServiceInfo[] rsi =
				notepad.GetResellerCapacity(null, null);

			EDictionary ed = (EDictionary)notepad.GetResellerUsageSummary(null);
			                
            _utbl = new Minonex.CP.ispadmin.usage.UsageSummaryTable(rsi, ed, showSubResellerQuota, true);            
			_utbl.Title = _("MSGID_163");
            			
			Html html = new Html();
                        
			html += _utbl;

			this.HelpId = "dashboard";
			SetHtml(html);
		}
    }
}
