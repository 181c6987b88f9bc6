/*
 * Lists the standard components reported by SCIBackend, with an add button leading to
 * uploadComponents.aspx and a remove action. RenderForm builds the list and its data source, and
 * List_Action_Handler turns a remove command into a redirect to removeComponents.aspx.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;

namespace Minonex.Services.w3svc {
	public class listComponents : W3SvcISPAdminPage {
		private ComponentsList components;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack)
			{
				this.EnsureChildControls();
			}
		}
		public override void RenderForm()
		{
			Html html = new Html();
			EDictionary edComponents = null;

			components = new ComponentsList();
			components.AddItemButtonText = _("MSGID_WVH_7145A8E");
			components.AddItemButtonUrl  = "uploadComponents.aspx";
			try {
				// If listing fails, edComponents stays null and the list is still built from it,
				// with the error message set.
				edComponents = SCIBackend.ListStandardComponents();
			}
			catch (Exception ex) {
				string strErrorMessage = string.Format(_("MSGID_WVH_22890B92"), ex.Message);
				this.SetErrorMessage(strErrorMessage);
			}

			components.DataSource = new ComponentsListData( edComponents );

			this.HelpId = "wvh_list_asp_components";

			components.Command += new CommandEventHandler(this.List_Action_Handler);

			html += components;
			SetHtml        ( html );
		}

		private void List_Action_Handler(object sender, CommandEventArgs e)
		{
			string selected = (string) e.CommandArgument;
			switch (e.CommandName)
			{
			
				case "remove":
					string[] compid;
					// The command argument is split on ':' and only the first part is sent, so
					// "MyComp:1" sends componentName=MyComp.
					compid = selected.Split(':');
					Response.Redirect("removeComponents.aspx?componentName="+compid[0]);
					break;
			}
		}//end of List_Action_Handler()
	}//end of listComponents
}//end namespace base
