/*
 * Builds an error page from an ErrorPageForUser control titled with a localized message, styled by
 * the two stylesheets added in the constructor, and sends the user to Login.aspx when that control
 * raises a "login" command.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.CP.ispadmin.appliance;

using Minonex.Lib.UI;


namespace Minonex.CP.login{
	public class ErrorPageOtherUser : BaseWebForm
	{
#region declaration
		ErrorPageForUser userErrorPage;
#endregion

#region constructor
		public ErrorPageOtherUser()
		{
			CssFiles.Add( GetApplicationPath() +  "/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Minonex.CP.Lib.Globals.CssPath + "/styles/" +
				      Minonex.WVH.Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
		}
#endregion

#region Event Handlers
#region Page_Load
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
#endregion
#endregion

#region RenderForm
		public override void RenderForm()
		{
			Html html = new Html();
#region Page Creation
			userErrorPage = new ErrorPageForUser();
			string str = _( "MSGID_351D4F4" );
			userErrorPage.Title   = str;
			// The control's commands arrive in OnClick, which acts only on the "login" command
			// name.
			userErrorPage.Command += new CommandEventHandler ( OnClick);
			html       += userErrorPage;
#endregion
#region SetHtml and Close Container
			SetHtml (html);
#endregion
		}
#endregion

#region OnClick Event Handlers
		private void OnClick(object sender, CommandEventArgs e)
		{
			// Command names other than "login" are ignored, so the page stays as rendered.
			switch(e.CommandName)
			{
				case "login":					
					// Passing false keeps Response.Redirect from ending the response, so no
					// ThreadAbortException is thrown and the rest of the page lifecycle still
					// runs.
					Response.Redirect ("Login.aspx",false);
					break;				
			}
		} 
#endregion

#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
#endregion
	}
}
