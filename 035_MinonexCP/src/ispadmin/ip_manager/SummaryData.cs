/*
 * Loads the overall IP scope summary from the current provisioning engine into a DataView with one
 * row holding the scope count and the total, assigned, unassigned and reserved counts. If the call
 * throws, a fresh ScopeSummary is used and the error is recorded with an empty message.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.ip_manager
{
    class SummaryData : Minonex.Lib.DataSource
    {
        protected override DataView GetData()
        {
            // Get the data
            ScopeSummary scope_summary = new ScopeSummary();

			try
			{
				IProvEngineConn notepad = ConnectionManager.CurrentProvEngine();
				scope_summary = notepad.GetScopeSummary();
			}
			catch (Exception e)
			{
				scope_summary = new ScopeSummary();
				SetErrorMessage("", e);
			}
            DataTable dt = new DataTable("Fliplist Data Table");
            dt.Columns.Add(new DataColumn("ScopeCount", typeof(Int32)));
            dt.Columns.Add(new DataColumn("TotalIPs", typeof(Int32)));
            dt.Columns.Add(new DataColumn("Assigned", typeof(Int32)));
            dt.Columns.Add(new DataColumn("UnAssigned", typeof(Int32)));
            dt.Columns.Add(new DataColumn("Reserved", typeof(Int32)));
            
            // A row is added only when ScopeCount is positive, so with no scopes the view is empty
            // and ScopesSummaryTable draws no value row.
            if (scope_summary.ScopeCount > 0)
            {
                DataRow dr = dt.NewRow();
                dr["ScopeCount"] = scope_summary.ScopeCount;
                dr["TotalIPs"] = scope_summary.TotalIPs;
                dr["Assigned"] = scope_summary.Assigned;
                dr["UnAssigned"] = scope_summary.UnAssigned;
                dr["Reserved"] = scope_summary.Reserved;
                dt.Rows.Add(dr);
            }
            return dt.DefaultView;
        }
    }
}
