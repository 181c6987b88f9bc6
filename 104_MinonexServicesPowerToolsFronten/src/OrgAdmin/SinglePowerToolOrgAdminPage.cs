/*
 * Base page for views of one Power Tool type. It reads typeid from the query string and saves it
 * per login, or reuses the saved key when the parameter is absent; otherwise _typeid stays null.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class SinglePowerToolOrgAdminPage : PowerToolsOrgAdminPage
	{
		protected PowerToolTypeKey _typeid;

		protected override void ReadQueryString()
		{
			if (Request["typeid"] != null)
			{
				int typeid = int.Parse(Request["typeid"]);
				_typeid = new PowerToolTypeKey(typeid);
				Globals.LoginLevelData["PowerTool_TypeID"] = _typeid;
			}
			else
			{
				PowerToolTypeKey ptkey = Globals.LoginLevelData["PowerTool_TypeID"] as PowerToolTypeKey;
				if (ptkey != null)
				{
					_typeid = ptkey;
				}
			}
			base.ReadQueryString ();
		}
	}
}
