using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.UI.PasswordHint;
using Minonex.Lib.UI.FormTable;
using FormTable=Minonex.Lib.UI.FormTable.FormTable;
using FormTableRow=Minonex.Lib.UI.FormTable.FormTableRow;
using FormTableRowCollection=Minonex.Lib.UI.FormTable.FormTableRowCollection;

namespace Minonex.CP.login
{
	/// <summary>
	/// Sends a message telling about the password being emailed
	/// </summary>
	public class PasswordSentConfirmation : BaseWebForm
	{
		/// <summary>
		/// The stylesheets are registered in the constructor so they are in place before any page
		/// event runs. The skin sheet always comes from the default skin constant.
		/// </summary>
		public PasswordSentConfirmation()
		{	
			CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
		}
		
		/// <summary>
		/// Render the html of the form into the form.
		/// </summary>
		public override void RenderForm()
		{
			Html html = new Html();
			// Four breaks push the centred panel down the page.
			html.Add(HtmlUtil.Br());
			html.Add(HtmlUtil.Br());
			html.Add(HtmlUtil.Br());
			html.Add(HtmlUtil.Br());
			Panel center = new Panel();
			center.HorizontalAlign = HorizontalAlign.Center;
			PasswordCommunication coreForm = new PasswordCommunication(300);
			// Only the "ok" command is acted on. Any other command name does nothing.
			coreForm.Command += new CommandEventHandler(OnClick);
			center.Controls.Add(coreForm);
			html += center;

			this.SetHtml(html);
		}

		/// <summary>
		/// OnClick
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnClick(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "ok":
					// Passing false lets the page lifecycle finish instead of ending the response
					// at once. The relative URL resolves against this page's folder.
					Response.Redirect("Login.aspx", false);
					break;
				default:
					break;
			}
		}


		#region Web Form Designer generated code
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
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

		}
		#endregion

	}
}
