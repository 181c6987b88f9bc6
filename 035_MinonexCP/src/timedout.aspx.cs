/*
 * Page shown after a session timeout. It loads the stylesheets and title, then draws a message
 * table with an OK button only when the query string has timedOut set to true. It also removes the
 * TimedOut entry from the session. Any other request, and any click on OK, redirects to the logout
 * path.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP
{
	public class timedout : BaseWebForm
	{
		#region declares

		protected System.Web.UI.HtmlControls.HtmlInputButton Submit1;
		protected System.Web.UI.HtmlControls.HtmlInputButton OK;

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");

			BrowserTitle = "Contoso Hosting Console";
		}

		public override void RenderForm()
		{
			string sTimedOut = Request.QueryString["timedOut"];
		
			// The check ignores case because both sides are lowered. "True" and "TRUE" pass, and a
			// missing value or "yes" goes to the redirect.
			if((sTimedOut != null) && (sTimedOut.ToLower() == System.Boolean.TrueString.ToLower()))
			{
				Html m_Html = new Html();
				MinonexTable tabDetail = new MinonexTable();
				tabDetail.TitleRow.Text = _("MSGID_9CF4FB2");		

				TableRow row; TableCell cell;
				Label lblTimedOut = new Label();

				lblTimedOut.Text = "Your login session has expired. Click OK to log in again.";
		
				row = new TableRow();
				tabDetail.Rows.Add(row);
				cell = new TableCell();
				row.Cells.Add(cell); 
				cell.Controls.Add(lblTimedOut);

				row = new TableRow();
				tabDetail.Rows.Add(row); 
				row.Cells.Add(RenderOKButtonCell());		

				m_Html += tabDetail;		
				SetHtml(m_Html);
				// Clears the flag in the session once the message has been built.
				Session.Remove("TimedOut");
			}
			else
			{
				// Redirect to login page in case of fresh login 
				Response.Redirect(Globals.LogoutPath);
			}
		}

		#region Adds OK button

		private TableCell RenderOKButtonCell()
		{
			TableCell cell = new TableCell();
			cell.HorizontalAlign = HorizontalAlign.Center;

			Button btn = new Button();
			btn.Text = "OK";
			cell.Controls.Add(btn);
			// The handler is attached while the form is being rendered.
			btn.Command += new CommandEventHandler(Button_Command);
			btn.Width = Unit.Pixel(75);

			return cell;
		}

		//Redirects to the login page when ok button is clicked.
		private void Button_Command(object sender, CommandEventArgs e)
		{
			Response.Redirect(Globals.LogoutPath);
		}

		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent wires Page_Load before base.OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		#region Web Form Designer generated code
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		#endregion
	}

}
