using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.CP;

namespace Minonex.CP.siteadmin.Skins
{
	public class SAApplySkin : Page
	{
		private enum enmsettings
		{  
			currentskin = 1,
			defaultskin = 2,
			previewskin = 3,
		}

		#region EventHandlers

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack && Request.QueryString["ID"] != "0")
			{
				string pID = Request.QueryString["ID"];
																					   
				// Update settings here.
				if (Request.QueryString["settings"] == Minonex.WVH.Constants.SKIN_CONFIG_CURRENT)
				{
					this.UpdateSkinSettings(pID, (int)enmsettings.currentskin);
				}
				else if (Request.QueryString["settings"] == Minonex.WVH.Constants.SKIN_CONFIG_DEFAULT)
				{
					this.UpdateSkinSettings(pID, (int)enmsettings.defaultskin);
				}
				else if (Request.QueryString["settings"] == Minonex.WVH.Constants.SKIN_CONFIG_PREVIEW)
				{
					this.UpdateSkinSettings(pID, (int)enmsettings.previewskin);
				}
				
				Response.Redirect("..\\default.aspx");
			}
		}
		
		#endregion
		
		
		// Function to Update the Skin Settings
		// Type 
		//		CURRENT if Given Skin is the Current Skin that is to be applied
		//		DEFAULT if Given Skin is to applied only if no Skin has been applied					   
		//		PREVIEW means that we want to just Preview the skin and hence replace the
		//				existing skin with the one we are applying in the Session.
		private void UpdateSkinSettings(string pID, int pskinsettings)
		{
			try
			{
				IProvEngineConn provengconn = ConnectionManager.CurrentProvEngine();
				Hashtable hash = (Hashtable)provengconn.GetOUConfig("Settings", "None");

				if (pskinsettings == (int)enmsettings.currentskin)
				{
					// Current Settings
					hash [Minonex.WVH.Constants.SKIN_CONFIG_CURRENT] = pID;
					EDictionary settings = new EDictionary(hash);
					provengconn.SetOUConfig("Settings", "None", settings);
				}
				else if (pskinsettings == (int)enmsettings.defaultskin)
				{
					// Default Settings
					hash [Minonex.WVH.Constants.SKIN_CONFIG_DEFAULT] = pID;
					EDictionary settings = new EDictionary(hash);
					provengconn.SetOUConfig("Settings", "None", settings);
				}
				else if (pskinsettings == (int)enmsettings.previewskin)
				{
					// Preview Settings
					Session [Minonex.WVH.Constants.SKIN_CONFIG_PREVIEW] = pID;
				}
				
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
	}
}
