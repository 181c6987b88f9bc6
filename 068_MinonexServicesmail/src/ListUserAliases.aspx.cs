/*
 * Lists the mail aliases returned by the user backend, with a toolbar link to the add page and a
 * delete action on each row. UserAliasListData turns the alias array into a single-column view.
 * UserAliasList defines the grid and routes its delete command through ParentCommandHandler.
 * UserAlias_Action_Handler then deletes the alias named by the command argument and reloads the
 * page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.mail
{
	/// <summary>
	///		Summary description for ListUserAliases.
	/// </summary>
	public class ListUserAliases : mailsvcUserOrgAdminPage
	{
		public override void RenderForm ()
		{
			Html html = new Html ();
			UserAliasList useraliasList = new UserAliasList ();
			useraliasList.GlobalActions.Add (new ToolbarLink (_("MSGID_MAIL_2B1264C4"),"AddUserAlias.aspx"));
			useraliasList.Command += new CommandEventHandler (UserAlias_Action_Handler);
			useraliasList.DataSource = new UserAliasListData (VSCUBackend);
			HelpId = "wvh_viewing_user_aliases"; 
			html += useraliasList;
			SetHtml (html);
		}

		private void UserAlias_Action_Handler (object sender, CommandEventArgs arg)
		{
			if (arg.CommandName == "remove") {
				string useraliasname = arg.CommandArgument.ToString ();
				try {
					VSCUBackend.DeleteUserAlias ((string) arg.CommandArgument);
				} catch (Exception ex) {
					string strErrorMsg = String.Format (_("MSGID_MAIL_10DC36E7"),
						Helper.GetLocalizedMessage (ex));
					SetErrorMessage (strErrorMsg);
				}
				// The reload happens even after a failed delete. Passing false keeps the request
				// thread from being aborted.
				Response.Redirect("ListUserAliases.aspx", false);
				
			}
		}
	}

	public class UserAliasList : Fliplist 
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ID = "useralias";
			Title = _("MSGID_MAIL_3296818D");
			ShowAlwaysAllItems = true;
			// The column name matches the DataTable column created in UserAliasListData.GetData.
			AddColumn ("UserAlias", _("MSGID_MAIL_DC50E52"), true, false, false);
			ActionsColumn actionCol = new ActionsColumn ("UserAlias");
			actionCol.Actions = Minonex.Lib.UI.Fliplist.Action.DELETE;
			actionCol.Command += new CommandEventHandler (this.ParentCommandHandler);
			AddColumn (actionCol);
		}	
	}

	public class UserAliasListData : Minonex.Lib.DataSource
	{
		mailVSCUBackend _backend;
    
		public UserAliasListData (mailVSCUBackend backend)
		{
			_backend = backend;
		}
    
		/// <summary>
		/// Reads the whole alias list on every call, and each row holds only the alias name.
		/// </summary>
		protected override DataView GetData ()
		{
			UserAlias [] useraliases = _backend.GetUserAliasList ();

			DataTable DataTable = new DataTable ("Fliplist Data Table");
			DataTable.Columns.Add(new DataColumn("UserAlias", typeof(string)));

			for (int i = 0; i < useraliases.Length; i++) {
				DataRow DataRow = DataTable.NewRow();

				DataRow["UserAlias"] = useraliases[i].UserAliasName;

				DataTable.Rows.Add(DataRow);
			}
			
			return DataTable.DefaultView;
		}
	}
}
