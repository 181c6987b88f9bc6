/*
 * Feeds the IP scope list. GetData asks the current provisioning engine for the scopes that match
 * the search and turns each into a row with its id, name, start and end addresses, free count with
 * percentage, and total size. If the request fails or returns no list, an error message is set and
 * an empty table is returned, and itemCount is left unchanged.
 */
using System;
using System.Data;
using System.Net;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.ip_manager
{
    class ScopeList : Minonex.Lib.DBDataSource  
    {
        protected override DataView GetData(SearchObject search)
        {
            ScopeInfo[] list = null;
			try
			{
                IProvEngineConn notepad = ConnectionManager.CurrentProvEngine();
				ScopeInfoList scopeInfoList = notepad.GetScopeInfoList(search, false);
				if(scopeInfoList == null || scopeInfoList.list == null)
				{
					throw new Minonex.WVH.InternalErrorException(_("MSGID_626"));
				}
				itemCount = scopeInfoList.totalCount;
				list = scopeInfoList.list;
			}
			catch (Exception e)
			{
				list = new ScopeInfo[0];
				SetErrorMessage(_("MSGID_464"), e);
            }

            DataTable dt = new DataTable("Fliplist Data Table");
            dt.Columns.Add(new DataColumn("id", typeof(Int32)));
            dt.Columns.Add(new DataColumn("name", typeof(String)));
            dt.Columns.Add(new DataColumn("startip", typeof(String)));
            dt.Columns.Add(new DataColumn("endip", typeof(String)));
            dt.Columns.Add(new DataColumn("free", typeof(String)));
            dt.Columns.Add(new DataColumn("total_ip_addresses", typeof(String)));
            

            foreach (ScopeInfo scopeData in list)
            {
                DataRow dr = dt.NewRow();
                dr["id"] = scopeData.scope.ID;
                dr["name"] = scopeData.scope.Name;
                
                // The numeric start and end values are turned into address text through the
                // IPAddress(long) constructor.
                IPAddress startIP = new IPAddress(scopeData.scope.StartIP);
                dr["startip"] = startIP.ToString();
                
                IPAddress endIP = new IPAddress(scopeData.scope.EndIP);
                dr["endip"] = endIP.ToString();

                // Free addresses are the total minus the reserved and used ones.
                int total = scopeData.scope.TotalIPAddresses - 
                    (scopeData.scope.ReservedIPAddresses + scopeData.scope.IPAddressesUsed);

                // Integer percentage, truncated; the division is skipped when the scope size is
                // zero. Example: 256 total, 6 reserved and 50 used give 200 free and 20000/256 =
                // 78, shown as "200  (78%)".
                int percent = total * 100;
                if (percent != 0 && scopeData.scope.TotalIPAddresses != 0)
                    percent /= scopeData.scope.TotalIPAddresses;
                
                dr["free"] = total.ToString() + "  (" + percent + "%)";

                dr["total_ip_addresses"] = scopeData.scope.TotalIPAddresses;

                dt.Rows.Add(dr);
            }
            return dt.DefaultView;
        }
    }
}
