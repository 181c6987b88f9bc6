using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using FormTableMode=Minonex.Lib.UI.FormTable.FormTableMode;
using FormTable=Minonex.Lib.UI.FormTable.FormTable;
using FormTableRow=Minonex.Lib.UI.FormTable.FormTableRow;
using FormTableRowCollection=Minonex.Lib.UI.FormTable.FormTableRowCollection;
using Minonex.CP;

namespace Minonex.CP.siteadmin
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	public class About : SiteAdminPage
	{
		/// <summary>
		/// Built in RenderForm. Page_Load calls LoadForm on it without a null check.
		/// </summary>
		private AboutForm about;

		private void Page_Load(object sender, EventArgs e)
		{
			if ( ! Page.IsPostBack) 
			{
				// Child controls are ensured first because about is only assigned in RenderForm.
				// Data is loaded on the first request only, and postbacks keep what was rendered.
				EnsureChildControls(); 	
				about.LoadForm();									
			}
		}
				
		/// <summary>
		/// Render the form into html.
		/// </summary>
		public override void RenderForm()
		{
			Html h = new Html();
			about = new AboutForm();	
			// No command handler is attached, so the form is shown without buttons.
			about.HasButtons = false;		
			h += about;
			SetHtml(h);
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
