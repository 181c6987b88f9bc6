/*
 * Builds the data for a list of reseller plans. GetData fetches plan info from the current
 * provisioning engine, filtered to enabled plans when requested. It makes one row per plan with
 * name, description, status and an HTML string of linked service component icons. The fetched
 * array is kept in m_ResellerPlansList. Any fetch failure yields an empty array silently, with no
 * error message.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.services;
using Minonex.ResourceManager;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Security;

namespace Minonex.CP.ispadmin.resellerplans
{
	public class ResellerPlansDataList : DataSource 
	{
        /// <summary>
        /// Set only by the filtering constructor when passed true. Otherwise it stays null and is
        /// passed to the engine as is.
        /// </summary>
        protected SearchObject _searchObject;

        public ResellerPlanInfo[] m_ResellerPlansList;

        public ResellerPlansDataList() : base() 
        {
        }

        public ResellerPlansDataList(bool enabledFilter) : this() 
       	{
        	if (enabledFilter) 
        	{
				_searchObject = new SearchObject();
				// Keeps only plans whose Enabled field equals PlanStatus.ENABLE as an integer.
				_searchObject.AddComparison(new Comparison ("Enabled", ((int)PlanStatus.ENABLE)));
       		}
        }

		protected override DataView GetData()
		{
			// make new table
			DataTable fliplistDataTable = new DataTable("Fliplist Data Table");
			
			// add Columns
			fliplistDataTable.Columns.Add(new DataColumn("uid", typeof(int)));
            fliplistDataTable.Columns.Add(new DataColumn("name", typeof(string)));
            fliplistDataTable.Columns.Add(new DataColumn("desc", typeof(string)));
            fliplistDataTable.Columns.Add(new DataColumn("status", typeof(bool)));
			fliplistDataTable.Columns.Add(new DataColumn("select", typeof(string)));
			fliplistDataTable.Columns.Add(new DataColumn("servicecomp", typeof(string)));
			
			// get data for rows
			try 
			{
				Minonex.WVH.IProvEngineConn ipeconn = ConnectionManager.CurrentProvEngine();
				m_ResellerPlansList = ((IProvEngine) ipeconn).GetResellerTemplateInfoList(_searchObject).plans;
			}
			catch (Exception) 
			{
				m_ResellerPlansList = new ResellerPlanInfo[0];
			}

			// iterate through our list and make new rows for datatable
			for (int i = 0; i < m_ResellerPlansList.Length; i++) 
			{
				ResellerPlanData rpd = m_ResellerPlansList[i].ResellerPlan;
				DataRow newFliplistDataRow = fliplistDataTable.NewRow();
				
				// uid is the row's index into m_ResellerPlansList, not a stored id. For example,
				// the third plan gets 2, which maps back to the array from the same GetData call.
				newFliplistDataRow["uid"] = i;
				newFliplistDataRow["name"] = rpd.Name;
				newFliplistDataRow["desc"] = rpd.Description;
				newFliplistDataRow["status"] = rpd.Enabled;
				// The select column carries the plan name again, separate from the display name.
				newFliplistDataRow["select"] = rpd.Name;

				string htmlString = "";
				ServicePlanConfigInfo[] splcinfo = m_ResellerPlansList[i].ServicePlanConfigs;

				foreach (ServicePlanConfigInfo spcinfo in splcinfo)
				{
					ServiceComponentPlanConfigData[] scpcdList = spcinfo.ServiceComponentPlanConfigs;
					
					foreach (ServiceComponentPlanConfigData scpcd in scpcdList)
					{
						ServiceComponentID componentId = new ServiceComponentID(scpcd.Name,
																				scpcd.Version);
						IVirtualServiceComponent vServiceComponent =
							ServiceManager.GetVirtualServiceComponent(scpcd);
						// Components that have no virtual service component add nothing. A plan
						// with none of them gets an empty servicecomp string.
						if (null != vServiceComponent)
						{
							// Each icon links to the plan's edit page. The plan name is
							// URL-encoded, the icon URL and the alt text "name version" are
							// attribute-encoded, and icons are separated by two non-breaking
							// spaces.
							htmlString += "<a href=\"edit.aspx?resellerplan=" + HttpUtility.UrlEncode(rpd.Name) + "\">"  +
								"<img border=0 src=\"" +  HttpUtility.HtmlAttributeEncode(vServiceComponent.IconURL) +  "\" alt=\""  +
								HttpUtility.HtmlAttributeEncode(scpcd.Name + " " + scpcd.Version) + "\">" + "</a>&nbsp;&nbsp;";
						}
					}
				}
				newFliplistDataRow["servicecomp"] = htmlString;
				fliplistDataTable.Rows.Add(newFliplistDataRow);
			}

			return fliplistDataTable.DefaultView;
		}
	}
}
