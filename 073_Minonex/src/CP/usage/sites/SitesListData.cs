using System.Data;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.CP.ispadmin.match;

namespace Minonex.CP.usage.sites
{			
	/// <summary>
	/// itemCount takes the total count reported by the search, which can be larger than the rows in
	/// this page.
	/// </summary>
	public class SitesListData : Minonex.Lib.DBDataSource 
	{
		protected override DataView GetData(SearchObject search) 
		{
			DataTable dataTable = new DataTable("Fliplist Data Table");
			dataTable.Columns.Add(new DataColumn("uid", typeof(int)));
			dataTable.Columns.Add(new DataColumn("displayname", typeof(string)));
			dataTable.Columns.Add(new DataColumn("name", typeof(string)));
			dataTable.Columns.Add(new DataColumn("roleid", typeof(int)));
			
			SiteDataList sites= ConnectionManager.CurrentProvEngine().GetSiteDataList(search);
			this.itemCount=sites.totalCount;			
			DataRow dataRow;
			// typecast the generic pointer in sites to SiteData pointer
			SiteData site;
			foreach(SiteData site_1 in sites.sites)
			{
				// typecast the enumerator into SiteData
				 site=site_1;
				// add row to datatable
				dataRow = dataTable.NewRow();
				dataRow["uid"] = site.OUID.ID;
				dataRow["displayname"] = site.DisplayName;
				dataRow["name"] = site.Name;
				dataRow["roleid"] = site.RoleID;
				dataTable.Rows.Add(dataRow);
			}//close for
			return dataTable.DefaultView;
		}//close getData()
	}//close class
}//close namespace
