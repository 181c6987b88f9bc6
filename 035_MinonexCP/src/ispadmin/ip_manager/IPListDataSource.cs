using System.Data;
using Minonex.Lib.DataBase;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.ip_manager
{
	/// <summary>
	/// The addresses of the scope (one page of what the search matches; the list's filters compare the
	/// engine's status codes): address as text, status as shown, description.
	/// </summary>
	internal partial class IPListDataSource
	{
		protected override DataView GetData(SearchObject search)
		{
			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn("ipaddress", typeof(string)));
			dt.Columns.Add(new DataColumn("status", typeof(string)));
			dt.Columns.Add(new DataColumn("description", typeof(string)));

			ipCollection = ConnectionManager.CurrentProvEngine().GetIPAddressDataCollection(search, new ScopeKey(scopeID));
			itemCount = ipCollection.totalCount;
			foreach (IPAddressData ip in ipCollection.items)
			{
				DataRow row = dt.NewRow();
				row["ipaddress"] = new System.Net.IPAddress(ip.IPAddress).ToString();
				row["status"] = getDisplayStatus(ip.Status);
				row["description"] = ip.Description;
				dt.Rows.Add(row);
			}
			return dt.DefaultView;
		}
	}
}
