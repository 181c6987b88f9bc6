using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.WVH;
using System.Web.Services;

namespace Minonex.CP.ispadmin.usage 
{
	public class start_metering : ISPAdminPage {

		private void Page_Load(object sender, System.EventArgs e)
		{
			try 
			{
				IProvEngineConn provEngineConn = ConnectionManager.CurrentProvEngine();
                string asyncDataId = provEngineConn.AsyncCollectUsage(); 						
				ISPAdminGlobals.RedirectToAsyncStatusPage(asyncDataId, "overview.aspx");
			} 
			catch (System.Threading.ThreadAbortException threadException) 
			{
				// A redirect that ends the response raises ThreadAbortException. It is rethrown
				// here so the general catch does not report it as a failure.
				throw threadException;
			}
			catch (Exception e1) 
			{
				// The error is stored in the session before the redirect ends the request.
				SetSessionErrorMessage(_("MSGID_216"), e1);
				Response.Redirect("overview.aspx");
				throw;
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
