/*
 * Turns the virtual services of one site into a DataView for a list, with one row per service in
 * the order of the site's Services array. Each row holds the index as uid, a "name-version" label,
 * the service id, two flags, and an HTML string of component icons. An empty Services array gives
 * an empty view.
 */
using System;
using System.Data;
using System.Web.UI;
using Minonex.WVH;
using ServiceFrontendPlugin = Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.services;
using Minonex.Services.WebHosting;
namespace Minonex.CP.usage.sites {
    /// <summary>
    /// This is the sub class used to show list of services for given site
    /// </summary>	
    public class ServicesListData : Minonex.Lib.DataSource {
        VirtualServiceInfo[] m_serviceList;
		SiteInfo siteinfo;
        /// <summary>
        /// Only the Services array is read later; a null siteinfo throws here when Services is
        /// read.
        /// </summary>
        public ServicesListData(SiteInfo siteinfo) {
			this.siteinfo=siteinfo;
			m_serviceList = siteinfo.Services;
		}

        protected override DataView GetData() {
            DataTable dataTable = new DataTable("Fliplist Data Table");
            dataTable.Columns.Add(new DataColumn("uid", typeof(int)));
            dataTable.Columns.Add(new DataColumn("ServiceName", typeof(string)));
			dataTable.Columns.Add(new DataColumn("ServiceID", typeof(int)));
            dataTable.Columns.Add(new DataColumn("services", typeof(string))); // icons
            dataTable.Columns.Add(new DataColumn("status", typeof(bool))); //status true-Enabled, false-Disable
            dataTable.Columns.Add(new DataColumn("enablesvcs", typeof(bool)));			
			DataRow dataRow;
			VirtualServiceInfo serviceinfo;
			// uid is the position in the array, not a stored id, so it matches only while the
			// array order stays the same.
			for(int i=0;i<m_serviceList.Length;i++){
				serviceinfo=m_serviceList[i];
            dataRow = dataTable.NewRow();
			dataRow["uid"] = i;
			dataRow["ServiceName"]=serviceinfo.VirtualService.ServiceDisplayName+"-"+serviceinfo.VirtualService.ServiceVersion;
			dataRow["ServiceID"]=serviceinfo.VirtualService.ServiceID.ID;
			dataRow["status"]=serviceinfo.VirtualService.CurrentStatus;
			dataRow["enablesvcs"]=serviceinfo.VirtualService.EnableServices;
			string html="";
			
			foreach (VirtualServiceComponentData compdata in serviceinfo.VirtualServiceComponents) 
			{
			    // Components with no plugin, or whose plugin has a null IconURL, add nothing; the
			    // rest each add one img tag followed by two non-breaking spaces.
			    ServiceFrontendPlugin.IVirtualServiceComponent comp=ServiceManager.GetVirtualServiceComponent(compdata);
				if(comp!=null)
				{
					if(comp.IconURL!=null)
					{
						html+="<img border=0 src=\""+comp.IconURL+"\" alt=\""+compdata.DisplayName+"-"+compdata.Version+"\">&nbsp;&nbsp;";						
					}
				}
			}
			// A service with no icon-bearing components gets an empty string here.
			dataRow["services"] = html;
            dataTable.Rows.Add(dataRow);
			}
			return dataTable.DefaultView;
		}
	}
}
