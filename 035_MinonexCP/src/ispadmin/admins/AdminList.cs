/*
 * Builds the data for a paged list of administrator users. GetData asks the current provisioning
 * engine for admin users matching the search and stores the engine's total in itemCount. It then
 * turns each returned user into a table row. If the engine call fails, an error message is set and
 * an empty list with a count of zero is used, so the view comes back empty rather than throwing.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib.UI;

using Minonex.CP;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.admins
{
	public class AdminList : DBDataSource
	{
		protected override DataView GetData(SearchObject search) 
		{
			UserInfoList list = null;

			try 
			{
				IProvEngineConn ipeconn = ConnectionManager.CurrentProvEngine();
				list = ((IProvEngine) ipeconn).GetAdminUserList(search, false);
				itemCount = list.totalcount;

			} 
			catch (Exception e) 
			{
				SetErrorMessage(_("MSGID_823"),e);
				list = new UserInfoList();
				list.users = new UserInfo[0];
				list.totalcount = 0;
			}

			DataTable table = new DataTable("Fliplist Data Table");
			table.Columns.Add(new DataColumn("uid", typeof(int)));
			table.Columns.Add(new DataColumn("enabled", typeof(bool)));
			table.Columns.Add(new DataColumn("FullName", typeof(string)));
			table.Columns.Add(new DataColumn("UserName", typeof(string)));
			table.Columns.Add(new DataColumn("AdminRole", typeof(string)));
			table.Columns.Add(new DataColumn("Role", typeof(int)));
					
			foreach(UserInfo user1 in list.users) 
			{
				UserData user = user1.User;
				DataRow row = table.NewRow();
				row["uid"] = ((Key) user.UserID).ID;
				row["enabled"] = user.Enabled;
				// A null full name is stored as an empty string.
				row["FullName"] = (user.FullName == null ? "" : user.FullName);
				row["UserName"] = user.UserName;
				// SYSTEM maps to "Systems" and OPERATIONS to "Operations". Every other role value,
				// including unexpected ones, shows as "Marketing". The raw number is kept in the
				// Role column.
				row["AdminRole"] = (user.Role == (int) UserRoles.SYSTEM ? "Systems" : user.Role == (int) UserRoles.OPERATIONS ? "Operations" : "Marketing");
				row["Role"] = user.Role;
				table.Rows.Add(row);
			}

			return table.DefaultView;	
		}

	}
}
