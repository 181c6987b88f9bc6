/*
 * Lists the organization's databases from the backend. When the service config enables database
 * management, it also offers a create link and a remove action on each row. The list control and
 * its data source both hold the page's backend. The remove command reaches List_Action_Handler
 * carrying the database name, which is passed to DeleteMSSQLDatabase before the page reloads
 * itself.
 */
using System;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI.Fliplist;
using Action = Minonex.Lib.UI.Fliplist.Action;
using System.Data;
using System.Web.UI.WebControls;
using Minonex.Lib.DataBase;

namespace Minonex.Services.MSSQL
{
    public class list_MSSQLDatabase :
        MSSQLsvcOrgAdminPage
    {
        public override void
        RenderForm()
        {
            Html html = new Html();
            MSSQLDatabaseList listMSSQLDatabase = new MSSQLDatabaseList(VSCBackend);

            // global toolbar links
            ToolbarLink toolbarLink = new ToolbarLink(_("MSGID_WVH_3506F53"),
                                                        "create_MSSQLdatabase.aspx");
            // The create link is disabled while management is switched off in the config.
            toolbarLink.Enabled = VSCBackend.Config.EnableDBMgmt;
            listMSSQLDatabase.GlobalActions.Add(toolbarLink);


            // Bind with the datasource created above
            listMSSQLDatabase.DataSource =
               new MSSQLDatabaseListData(VSCBackend);
            this.HelpId = "MSSQL_database_list";

            listMSSQLDatabase.Command +=
                 new CommandEventHandler(List_Action_Handler);
            html += listMSSQLDatabase;

            this.SetHtml(html);
        }


        private void
        List_Action_Handler(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "remove":
                    // The remove action sits on the "dbname" column, so the command argument is
                    // the database name.
                    string id = (string)e.CommandArgument;
                    try
                    {
                        VSCBackend.DeleteMSSQLDatabase(id);
                        Response.Redirect(
                        "list_MSSQLDatabase.aspx");
                    }
                    catch (Exception ee)
                    {
                        // The localized template receives the exception text as its {0} argument.
                        string msg = String.Format(_("MSGID_WVH_183CEFC8"),
                               ee.Message);
                        this.SetErrorMessage(msg);
                    }
                    break;

            }
        }
        internal class MSSQLDatabaseList : Fliplist
       {
            MSSQLSvcVSCBackend _backend;
           public
           MSSQLDatabaseList(MSSQLSvcVSCBackend backend)
           {
                _backend = backend;
           }

        // Load and configure components
            protected override void
           OnInit(EventArgs e)
           {
               base.OnInit(e);
               this.ID = "MSSQLdatabase";
               ShowAlwaysAllItems = true;
               Title = _("MSGID_WVH_3EB08CF");

               // Without management enabled no action column is added, so rows cannot be removed
               // from this list.
               if (_backend.Config.EnableDBMgmt)
               {
                   ActionsColumn actionsColumn = new
                                               ActionsColumn("dbname");
                   actionsColumn.Actions += new Action(ActionType.Remove, false);
                   actionsColumn.Command +=
                        new CommandEventHandler(this.ParentCommandHandler);
                   AddColumn(actionsColumn);
               }
               AddColumn("dbname", _("MSGID_WVH_1C73687F"), true, false, false);
           }
       }

        /// <summary>
        /// Because it is nested here, this class hides the namespace-level class of the same name
        /// inside this page.
        /// </summary>
        internal class MSSQLDatabaseListData : DataSource
        {
            MSSQLSvcVSCBackend _backend;
            public
            MSSQLDatabaseListData(MSSQLSvcVSCBackend backend)
            {
                _backend = backend;
            }

            protected override DataView
            GetData()
            {
                // Each call asks the backend again for the current name list; nothing is cached
                // between calls.
                string [] List= _backend.ListMSSQLDatabases();
                DataTable dt = new DataTable("Fliplist Data Table");
                dt.Columns.Add(new DataColumn("dbname", typeof(string)));

                DataRow newRow;
                foreach (string item in List)
                {
                    // Empty names are skipped, so ["db1", "", "db2"] gives two rows.
                    if(item!="")
                    {
                        newRow = dt.NewRow();
                        newRow["dbname"]=item;
                        dt.Rows.Add ( newRow ) ;
                    }
                }

                return dt.DefaultView;
            }
        }
   }
   }
