/*
 * Feeds a reseller list with one row for each reseller that the provisioning engine returns for
 * the given search. GetData builds a DataTable holding access and suspension flags, names, role
 * and an icon list of the reseller's services. It records the engine's total count in itemCount,
 * which can be larger than the number of rows built here. GetSingleItemViewURL links to the
 * overview page of the reseller in the first row.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

using Minonex.WVH;
using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;

using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.CP.Messages;

namespace Minonex.CP.ispadmin.reseller
{
	public class ResellersDataList : Minonex.Lib.DBDataSource
	{
        protected override DataView GetData(SearchObject search)
        {
            IProvEngineConn provEngineInstance = ConnectionManager.CurrentProvEngine();

            //Constructing DataTable
            DataTable dataTable = new DataTable("Fliplist Data Table");
            dataTable.Columns.Add(new DataColumn("uid", typeof(int)));
            dataTable.Columns.Add(new DataColumn("status", typeof(bool)));
            dataTable.Columns.Add(new DataColumn("servicesstatus", typeof(bool)));
            dataTable.Columns.Add(new DataColumn("displayname", typeof(string)));
            dataTable.Columns.Add(new DataColumn("name", typeof(string)));
            dataTable.Columns.Add(new DataColumn("shortname", typeof(string)));
            dataTable.Columns.Add(new DataColumn("serviceicons", typeof(string)));
            dataTable.Columns.Add(new DataColumn("roleid", typeof(Int32)));

            ResellerInfoList resellerList = provEngineInstance.GetResellerInfoList(search);
            ResellerInfo[] resellers = resellerList.resellers;
            itemCount = resellerList.totalCount;

            for (int i = 0; i < resellers.Length; i++)
            {
                ResellerData reseller = resellers[i].Reseller;
                DataRow dataRow = dataTable.NewRow();

                // uid is the row's position in this result (0, 1, 2, ...), not an ID from the
                // engine.
                dataRow["uid"] = i;
                dataRow["status"] = reseller.AdministrativeAccess;
                // Inverted: a suspended reseller gets false, an active one true.
                dataRow["servicesstatus"] = !(reseller.IsSuspended);    
                dataRow["displayname"] = reseller.DisplayName;
                dataRow["name"] = reseller.Name;
				dataRow["shortname"] = reseller.ShortName;

                MinonexIconsList eil = new MinonexIconsList();
                // Services for which ServiceManager returns no plugin get no icon.
                foreach (ResellerServiceInfo rsinfo in resellers[i].Services)
                {
                    ServiceFrontendPlugin.IVirtualService
                        pluginvs = ServiceManager.GetVirtualService(rsinfo);
                    if (pluginvs != null)
                    {
                        // The label is the translated display name, a space, then the version; for
                        // example, name "Mail" and version "3" give "Mail 3".
                        eil += new MinonexIcon(pluginvs.IconURL, string.Format("{0} {1}", _(rsinfo.Service.ServiceDisplayName), rsinfo.Service.ServiceVersion));
                    }
                }

                dataRow["serviceicons"] = eil;

                dataRow["roleid"] = reseller.RoleID;
                dataTable.Rows.Add(dataRow);
            }
            return dataTable.DefaultView;
        }

        public override string GetSingleItemViewURL()
        {
            // Returns null when there is no view or table; otherwise it passes the first row's
            // name as resellerName.
            if ((DataView != null) && (DataView.Table != null) && (DataView.Table.Rows[0] != null))
            {
                string url = string.Format("overview.aspx?resellerName={0}", (string)DataView.Table.Rows[0]["name"]);
                return url;
            }
            return null;
        }
	}
}
