/*
 * Records a skin ID from the query string as the current or default skin in the provisioning
 * engine's "Settings" configuration, or as the preview skin in the user's session, then redirects
 * to the parent default page. Page_Load picks the target from the settings query value, and
 * UpdateSkinSettings reads the configuration table, changes it and writes it back.
 */
using System;
using System.Collections;
using System.Management;

using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.DataAccessEx;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.CP.Workflow;
using Minonex.CP.Workflow.Command;
using Microsoft.Web.UI.WebControls;


namespace Minonex.CP.ispadmin.Skins
{
	public class ApplySkin : System.Web.UI.Page
	{
        /// <summary>
        /// These values are passed as plain ints to UpdateSkinSettings; they only select a branch
        /// and are never stored.
        /// </summary>
        private enum enmsettings { currentskin=1 , defaultskin=2, previewskin=3 };

		private void Page_Load(object sender, System.EventArgs e)
		{
            string id = null;
            // This runs only on the first request, not on postbacks. An ID of "0" skips both the
            // update and the redirect. A missing ID is not equal to "0", so it passes this check
            // with a null id.
            if((!this.Page.IsPostBack) &&  Request.QueryString["ID"] != "0")
            {
                id  =  Request.QueryString["ID"];
                if (Request.QueryString["settings"] == Constants.SKIN_CONFIG_CURRENT)
                {
                    UpdateSkinSettings(id, (int) enmsettings.currentskin);
                }
                else if (Request.QueryString["settings"] == Constants.SKIN_CONFIG_DEFAULT)
                {
                    UpdateSkinSettings(id, (int) enmsettings.defaultskin);
                }
                else if(Request.QueryString["settings"] == Constants.SKIN_CONFIG_PREVIEW)
                {
                    UpdateSkinSettings(id, (int) enmsettings.previewskin);
                }
                
                // This is reached whether or not settings matched one of the three constants, so
                // an unknown value redirects without changing anything.
                Response.Redirect("..\\default.aspx");
            }
        }

        private void UpdateSkinSettings(string pID, int pskinsettings)
        {
            
            try
            {
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                // The whole settings table is read and written back with one key replaced, so
                // every other setting keeps its stored value.
                Hashtable htConfig = (Hashtable)conn.GetOUConfig("Settings", "None");
                if (pskinsettings == (int) enmsettings.currentskin)
                {
                    htConfig[Constants.SKIN_CONFIG_CURRENT] = pID;
                    EDictionary data = new EDictionary(htConfig);
                    conn.SetOUConfig("Settings", "None", data);
                }
                else if (pskinsettings == (int) enmsettings.defaultskin)
                {
                    htConfig[Constants.SKIN_CONFIG_DEFAULT] = pID;
                    EDictionary data = new EDictionary(htConfig);
                    conn.SetOUConfig("Settings", "None", data);
                }
                else if(pskinsettings == (int) enmsettings.previewskin)
                {
                    // Preview touches only session state, so it affects this user's session and
                    // leaves the shared configuration alone.
                    Session[Constants.SKIN_CONFIG_PREVIEW] = pID;
                }

            }
            catch(Exception e)
            {
                throw e;
            }
        }

		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
