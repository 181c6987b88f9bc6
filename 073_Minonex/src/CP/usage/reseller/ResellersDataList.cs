/*
 * Feeds a fliplist with resellers. GetData asks the current provisioning engine for the resellers
 * that match the search and copies each one into a row of a fixed-schema DataTable, whose default
 * view it returns.
 */
using System;
using System.Data;
using Minonex.Lib;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.Logging;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.Fliplist;

namespace Minonex.CP.usage.reseller
{
	public class ResellersDataList : DBDataSource
	{
		protected override DataView GetData(SearchObject search)
		{
			IProvEngineConn iProvEngine = ConnectionManager.CurrentProvEngine();
			DataTable resellersTable = new DataTable("Fliplist Data Table");
			resellersTable.Columns.Add(new DataColumn("uid", typeof(Int32)));
			resellersTable.Columns.Add(new DataColumn("status", typeof(bool)));
			resellersTable.Columns.Add(new DataColumn("servicesstatus", typeof(bool)));
			resellersTable.Columns.Add(new DataColumn("displayname", typeof(string)));
			resellersTable.Columns.Add(new DataColumn("name", typeof(string)));
			resellersTable.Columns.Add(new DataColumn("serviceicons", typeof(string)));
			resellersTable.Columns.Add(new DataColumn("roleid", typeof(Int32)));
			ResellerInfoList list = iProvEngine.GetResellerInfoList(search);
			ResellerInfo[] resellers = list.resellers;
			// Stores the engine's total rather than resellers.Length, so paging sees the full
			// count even though this call holds only one batch.
			itemCount = list.totalCount;
			for(int i=0;i<resellers.Length;i++)
			{
				ResellerData data = resellers[i].Reseller;
				DataRow dr = resellersTable.NewRow();
				// uid is the position within this batch (0, 1, 2 and so on), not a reseller
				// identifier; roleid carries the reseller's role.
				dr["uid"] = i;
				dr["status"] = data.AdministrativeAccess; 
				// The flag is inverted so that true means services are active; a suspended
				// reseller gets false.
				dr["servicesstatus"] = !data.IsSuspended;
				dr["displayname"] = data.DisplayName;
				dr["name"]=data.Name;
				dr["roleid"] = data.RoleID;
				resellersTable.Rows.Add(dr);
			}
			return resellersTable.DefaultView;
		}

	}
}
