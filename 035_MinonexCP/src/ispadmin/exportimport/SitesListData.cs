/*
 * Supplies the rows for the site list. GetData asks the current provisioning engine for the sites
 * that match the search and turns each site into a DataTable row whose column names match the
 * fliplist's columns, including an icon list of the site's services. GetSingleItemViewURL builds
 * an overview link from the first row once data is loaded.
 */
using System;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.CP;
using System.Data;
using System.Web;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.services;

namespace Minonex.CP.ispadmin.exportimport
{
	public class SitesListData : Minonex.Lib.DBDataSource 
	{
		protected override System.Data.DataView GetData(Minonex.Lib.DataBase.SearchObject search)
		{
			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn("uid", typeof(Int32)));
			dt.Columns.Add(new DataColumn("displayname", typeof(String)));
			dt.Columns.Add(new DataColumn("name", typeof(String)));
			dt.Columns.Add(new DataColumn("shortname", typeof(String)));
			dt.Columns.Add(new DataColumn("servicesenabled", typeof(Boolean)));
			dt.Columns.Add(new DataColumn("administrativeaccess", typeof(Boolean)));
			dt.Columns.Add(new DataColumn("services", typeof(String)));
			dt.Columns.Add(new DataColumn("select", typeof(String)));
			dt.Columns.Add(new DataColumn("roleid", typeof(Int32)));

			IProvEngineConn notepad = ConnectionManager.CurrentProvEngine();
			SiteInfoList sitelist=notepad.GetSiteInfoList(search, false);
			// itemCount comes from the engine's total count, not from the number of rows added
			// below.
			itemCount = sitelist.totalCount;
		
			foreach(SiteInfo siteInfo in sitelist.sites)
			{
				SiteData sitedata=siteInfo.Site;
				DataRow dr = dt.NewRow();

				dr["uid"]=sitedata.OUID.ID; 
				dr["displayname"] = sitedata.DisplayName;
				dr["name"]=sitedata.Name;
				dr["shortname"]=sitedata.ShortName;
				// A suspended site shows its services as disabled even when EnableServices is
				// true.
				dr["servicesenabled"]=sitedata.EnableServices&&!sitedata.IsSuspended;
				dr["administrativeaccess"]=sitedata.AdministrativeAccess;
                dr["select"] = sitedata.Name;
				dr["roleid"] = sitedata.RoleID;

				MinonexIconsList iconList = new MinonexIconsList();

				foreach(VirtualServiceInfo vsi in siteInfo.Services) 
				{
					IVirtualService svc = ServiceManager.GetVirtualService(vsi);

					// Services that ServiceManager cannot resolve get no icon. The tooltip is the
					// translated display name, a space and the version, so "Mail" and "2.0" give
					// "Mail 2.0".
					if ( svc  != null )
					{
						iconList += 
							new MinonexIcon(
							svc.IconURL,
							_(vsi.VirtualService.ServiceDisplayName) + " " + vsi.VirtualService.ServiceVersion
							);
					}
				}

				dr["services"] = iconList;
				dt.Rows.Add(dr);
			}
			return dt.DefaultView;
		}

		public override String GetSingleItemViewURL()
		{
			if( DataView != null && DataView.Table != null && DataView.Table.Rows[0] != null)
			{  
				// The link uses the first row's name column as siteName.
				String param =  string.Format("../sites/overview.aspx?siteName={0}",(String) DataView.Table.Rows[0]["name"]);
                                   
				return param;
			}
			return null;
		}
	}
}
