/*
 * Turns the services held by one ResellerInfo into fliplist rows. The constructor captures its
 * Services array, and GetData writes one row per service with the array index as uid.
 */
using System;
using System.Data;
using Minonex.Lib;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Controls;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.Logging;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using System.Web.UI;

namespace Minonex.CP.usage.reseller
{
	public class ServicesListData : DBDataSource
	{
		private ResellerServiceInfo[] m_serviceList;
		private ResellerInfo resellerinfo;

		public ServicesListData(ResellerInfo resellerinfo)
		{
			this.resellerinfo = resellerinfo;
			// The array is kept as given; a null array yields an empty table rather than an error.
			m_serviceList =resellerinfo.Services;
		}

		protected override DataView GetData(SearchObject search)
		{
			DataTable result = new DataTable("Fliplist Data Table");
			result.Columns.Add(new DataColumn("uid", typeof(Int32)));
			result.Columns.Add(new DataColumn("ServiceName", typeof(string)));
			result.Columns.Add(new DataColumn("ServiceID", typeof(Int32)));
			result.Columns.Add(new DataColumn("servicecomp", typeof(string)));
			if(m_serviceList!=null)
			{
				for(int i=0;i<m_serviceList.Length;i++)
				{
					ResellerServiceInfo serviceInfo=m_serviceList[i];
					DataRow dr=result.NewRow();
					dr["uid"]=i;
					// We Display Service ID here and not the Service XSP Name.
					dr["ServiceID"]=((Key)serviceInfo.Service.ServiceID).ID;
					result.Rows.Add(dr);
				}
			}
			return result.DefaultView;
		}
	}
}
