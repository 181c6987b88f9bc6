/*
 * Moves administrator account data between this FormTable and a UserData object. LoadForm fills
 * the form either with blank defaults or with an existing user's values, and GetData reads the
 * edited fields back. In both LoadForm versions, Password and Confirm start empty, so an existing
 * password is never shown in the form.
 */
using System.Collections;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;


namespace Minonex.CP.ispadmin.admins
{
	public class AdminForm : FormTable
	{
		public void LoadForm()
		{
			SortedList initValues = new SortedList();
			initValues[ "Username" ] = "";
			initValues[ "Email" ] = "";
			initValues[ "FullName" ] = "";
			initValues[ "Enabled" ] = true;
			initValues[ "Role" ] = (int)AdminRole.Null;
			initValues[ "Password" ] = "";
			initValues[ "Confirm" ] = "";
			SetFormProperties( initValues );
		}
		
		public void LoadForm( UserData info )
		{
			SortedList initValues = new SortedList();
			initValues[ "Username" ] = info.UserName;
			initValues[ "Email" ] = info.Email;
			initValues[ "FullName" ] = info.FullName;
			initValues[ "Enabled" ] = info.Enabled;
			initValues[ "Role" ] = info.Role;
			initValues[ "Password" ] = "";
			initValues[ "Confirm" ] = "";

			SetFormProperties( initValues );
		}
		
		public UserData GetData()
		{
			UserData info = new UserData();
			IDictionary props = GetFormProperties();
			info.FullName = (string)props[ "FullName" ];
			info.UserName = (string)props[ "Username" ];
			info.Email = (string)props[ "Email" ];
			// The password is read, and the account enabled, only when a new admin is created. In
			// other modes these two stay as a new UserData sets them.
			if( Mode == FormTableMode.New )
			{
				info.Password = (string)props[ "Password" ];
				info.Enabled = true;
			}
			// Without admin roles, any role the form holds is ignored and Role is set to
			// AdminRole.Null.
			if(Globals.HasAdminRoles)
			{
				info.Role = (int)props[ "Role" ];
			}
			else
			{
				info.Role = (int)AdminRole.Null;
			}

			return info;
		}
	}
}
