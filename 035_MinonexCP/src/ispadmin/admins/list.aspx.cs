using System;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;

namespace Minonex.CP.ispadmin.admins
{
	/// <summary>
	/// Page that lists the ISP administrators.
	/// </summary>
	public class list : ISPAdminPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Clears the stored administrator selection every time this list loads.
			Globals.LoginLevelData["AdminName"] = "";
		}

		public override void RenderForm ()
		{
			Minonex.Lib.UI.Html h = new Html ();

			// Only users with the ispAdministrators role get the list and its add action; others
			// still get the empty Html set below.
			if ( RequireRole (SecondaryLoginRole.ispAdministrators) )
			{
				AdminsList list = new AdminsList ();
				this.HelpId = "list_admins";
				list.DataSource = new AdminList ();
				list.GlobalActions.Add (new ToolbarLink (_("MSGID_56"), "add.aspx"));
				h += list;
			}

			SetHtml (h);
		}
		#region Web Form Designer generated code

		protected override void OnInit(System.EventArgs e)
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
