using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI.I18N;

namespace FMWeb
{
	/// <summary>
	/// Summary description for Error.
	/// </summary>
	public class Error : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Message;

		public static string _(string str)
		{
			return (GlobalStrings.GetString(str));
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			Message.Text = _("MSGID_WVH_1AD56F70");
			Message.Font.Bold = true;
			Message.ForeColor = Color.Red;
			this.Context.Session.Remove("FMWebError");
			this.InitL18NStrings();
		}

		public void InitL18NStrings()
		{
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
