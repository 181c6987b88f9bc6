/*
 * Applies a skin chosen by the user, then returns to the default page. On the first request with
 * an ID other than "0", the settings value decides how the skin ID is used. It either becomes the
 * user's current skin or only a preview kept in session. Saving the current skin reads the working
 * user's data, sets the skin and serialized details on an appliance, and writes the data back.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP.services;
using Minonex.CP.common;
using Minonex.CP.Lib;

namespace Minonex.CP.useradmin.Skins
{
	public class UAAPPLYSKIN : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The redirect happens only inside this branch, so postbacks or an ID of "0" render
			// the page itself.
			if (!Page.IsPostBack && Request.QueryString["ID"] != "0")
			{
			// this is executed the first time client makes a request to the page
				string skinid = Request.QueryString["ID"];
				
				// Any other settings value changes nothing but still redirects.
				if (Request.QueryString["settings"] == Constants.SKIN_CONFIG_CURRENT)
				{
					UpdateSkinSettings(skinid, (int)enmsettings.currentskin);
				}				
				else if (Request.QueryString["settings"] == Constants.SKIN_CONFIG_PREVIEW)
				{
					UpdateSkinSettings(skinid, (int)enmsettings.previewskin);
				}

				Response.Redirect( "..\\default.aspx");
			}
		}

		private enum enmsettings
		{
			currentskin = 1,
			defaultskin = 2,
			previewskin = 3
		}

		private void UpdateSkinSettings(string pID, int pskinsettings)
		{
			try
			{
				if (pskinsettings == (int)enmsettings.currentskin)
				{
					this.SaveUserDetails(pID);
				}
				else if (pskinsettings == (int)enmsettings.previewskin)
				{
					this.Session[Constants.SKIN_CONFIG_PREVIEW] = pID;
				}
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private void SaveUserDetails(string pID)
		{
			string userName = Globals.WorkingUsername;

			UserInfo userInfo = ConnectionManager.CurrentProvEngine().GetUserInfo(new UserKey(userName));
			
			UserData userData = userInfo.User;
			if (Globals.IsAppliance) 
			{
				// pID must be an integer string; otherwise Parse throws and the exception passes
				// up unhandled.
				userData.CurrentSkin = Int32.Parse(pID.ToString());
				userData.UserName = userName;
				
				string userDetails =  MinonexFormatter.Serialize(userData);
				userData.UserDetails = userDetails;
			}

			// Outside an appliance, the user data is written back without any skin change.
			ConnectionManager.CurrentProvEngine().SetUserData(userData, null);

		}
	}
}
