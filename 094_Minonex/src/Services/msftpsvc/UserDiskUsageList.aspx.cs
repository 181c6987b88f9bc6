/*
 * Shows per-user disk usage as a two-column list. UserDiskUsageListData wraps a dictionary that
 * maps each user name to its usage and turns it into rows, which UserDiskUsageList shows under
 * matching column names.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib;
using Minonex.Lib.UI.Controls;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;

namespace Minonex.Services.msftpsvc
{
	public class UserDiskUsageList : Fliplist
	{
		protected override void OnInit (EventArgs e)
		{
			this.ID = "userdiskusagelist";
			//Create Coloumns
			AddColumn("username", _("MSGID_WVH_1FB7BC61"),true,true,false);
			AddColumn("diskusage", _("MSGID_WVH_322B676A"),true,true,false);
		}
	}
	public class UserDiskUsageListData : DataSource
	{
		private Hashtable m_UserDiskUsageListData;
		
		//constructor to specify the non-standard data
		public UserDiskUsageListData( EDictionary data)
		{
			// A null dictionary becomes an empty one, so the list shows no rows instead of
			// failing.
			if(data!=null)
			{
				m_UserDiskUsageListData=(Hashtable)data;
			}
			else
			{
				m_UserDiskUsageListData=(Hashtable)new EDictionary();
			}
		}
		/// <summary>
		/// The page number is not used; each call returns every entry as a row.
		/// </summary>
		public override DataView GetPage(int page)
		{
			DataTable dt = new DataTable("Fliplist Data Table");
			dt.Columns.Add(new DataColumn( "username", typeof(System.String) ));
			dt.Columns.Add(new DataColumn( "diskusage", typeof(System.String) ));
			
			DataRow newRow ;
			foreach(string key in m_UserDiskUsageListData.Keys)
			{
				newRow = dt.NewRow();
				newRow["username"]=key;
				newRow["diskusage"]=m_UserDiskUsageListData[key];
				dt.Rows.Add(newRow);
			}
			


			return dt.DefaultView;
		}
		public override int ItemCount {
			get 
			{ 
				// Any exception while counting is caught and reported as zero items.
				try
				{
					return m_UserDiskUsageListData.Count;
				}
				catch(Exception)
				{}
				return 0;
			}}
	}
}
