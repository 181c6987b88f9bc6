/*
 * Organisation page that lists the site's MySQL databases, with a remove action and a link to the
 * create page. The nested MySQLDatabaseListData asks the backend for names on each data request
 * and turns them into a one-column table. A remove command deletes the database by name and then
 * reloads the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.CP.siteadmin;
using Minonex.WVH.ServiceFrontendPlugin;

using Minonex.Lib;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;
using Minonex.Lib.UI;



namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for list_MySQLDatabase.
  /// </summary>
  public class list_MySQLDatabase : MySQLOrgAdminPage
  {
    override public void RenderForm()
    {
      Html h = new Html();

      MySQLDatabaseList MySQLDatabaseList = new MySQLDatabaseList();

      MySQLDatabaseList.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_157B75B5"), "create_mysqldatabase.aspx"));

      MySQLDatabaseList.DataSource = new MySQLDatabaseListData(VSCBackend);

      HelpId = "mysql_database_list";

      MySQLDatabaseList.Command += new CommandEventHandler(List_Action_Handler);

      h += MySQLDatabaseList;

      SetHtml(h);
    }

    private void List_Action_Handler(Object sender, CommandEventArgs e)
    {
      switch (e.CommandName)
      {
        case "remove":
          // The ActionsColumn is bound to dbname, so the command argument is the database name of
          // the clicked row.
          string dbname = (string)e.CommandArgument;
          try {
            VSCBackend.DeleteMySQLDatabase(dbname);
            /* Redirect to View List */
            Response.Redirect("list_MySQLDatabase.aspx");
          }
          catch (Exception err)
          {
            // The localized message is a format string that receives the exception text as its
            // first argument.
            string message = String.Format(_("MSGID_WVH_118DA1A4"), err.Message);
            SetErrorMessage(message);
          }
          break;
      }
    }

    internal class MySQLDatabaseList : Fliplist
    {
      override protected void OnInit(EventArgs e)
      {
        base.OnInit(e);

        this.ID = "mysqldatabase";
        ShowAlwaysAllItems = true;

        Title = _("MSGID_WVH_1AC5231D");

        ActionsColumn ActionColumn = new ActionsColumn("dbname");
        ActionColumn.Actions += new Action(ActionType.Remove, false);
        // ActionColumn.Command is wired to ParentCommandHandler, and the page subscribes
        // List_Action_Handler to this list's Command event.
        ActionColumn.Command += new CommandEventHandler(ParentCommandHandler);

        AddColumn(ActionColumn);

        AddColumn("dbname", _("MSGID_WVH_1C73687F"), true, false, false);
      }
    }

    internal class MySQLDatabaseListData : DataSource
    {
      MySQLVSCBackend _backend;

      public MySQLDatabaseListData(MySQLVSCBackend backend)
      {
        _backend = backend;
      }

      protected override DataView GetData()
      {
        string[] dbs = _backend.ListMySQLDatabases();
        // create table
        DataTable dt = new DataTable("Fliplist Data Table");

        DataRow newRow;

        // add columns to table
        dt.Columns.Add(new DataColumn("dbname", typeof(string)));
        foreach (string db in dbs)
        {
          // Empty names are skipped, so an empty-string element in the backend reply adds no row.
          if (db != "") {
            newRow = dt.NewRow();
            newRow["dbname"] = db;
            dt.Rows.Add(newRow);
          }
        }

        return dt.DefaultView;
      }
    }//End of Data Source classess
  }
}
