/*
 * Lists every database of the "mssql" component across all sites for the provider admin, each
 * paired with its owning site name. getdblist walks the sites, their "WebHosting" services and
 * those services' components, and reads each component's comma-separated DatabaseList. It encodes
 * every entry as "db,site", and MSSQLDatabaseListData splits those strings back into two columns.
 * Page_Load first applies an optional "sid" query value to the login-level service selection.
 */
using System;
using System.Collections;
using System.Data;
using Minonex;
using Minonex.CP.ispadmin;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MSSQL
{
    public class list_mssqldatabases : MSSQLISPAdminPage
    {
        private MSSQLdatabaseList m_dblist ;
        private void
        Page_Load ( object sender, EventArgs e )
        {
            // Runs on every request, postbacks included, so the service selection follows the
            // query string each time.
            ReadQueryStr () ;
            if ( !IsPostBack )
            {
                EnsureChildControls () ;
            }
        }
 
        protected void
        ReadQueryStr ()
        {
            string sid = Request["sid"];
            if (sid != null)
            {
                try
                {
                    int num =  Int32.Parse(sid);
                 	// The same parsed number is stored both as the service ID and as the selected
                 	// service.
                 	Globals.LoginLevelData["ServiceID"] =  num;
                    Globals.LoginLevelData["SelectedService"] =  num;
                }
                catch (Exception ex)
                {
                    // A non-numeric sid such as "abc" stops the page with an internal error that
                    // keeps the parse failure as its inner exception.
                    throw new InternalErrorException(String.Format("Invalid argument for ServiceID: {0}", sid), ex);
                }
            }
        }

		  public override void RenderForm()
        {
            Html html = new Html () ;
            m_dblist = new MSSQLdatabaseList();
            m_dblist.DataSource = new MSSQLDatabaseListData(getdblist());
            HelpId = "isp_mssql_database_list";

            html += m_dblist;
            SetHtml ( html ) ;
        }

        private ArrayList getdblist()
        {
            ArrayList dblist= new ArrayList();
            SiteInfoList SiteList = ProvEngine.GetSiteInfoList(null, true);
            SiteData siteData;


            foreach (SiteInfo site in SiteList.sites)
            {
                siteData = site.Site;

                foreach (VirtualServiceInfo service in site.Services)
                {
                    // Only web hosting services are searched; any other service is skipped, even
                    // if it holds the component.
                    if (service.Name != "WebHosting") continue;

                    foreach (VirtualServiceComponentData compData in service.VirtualServiceComponents)
                    {
                        // A component with an empty list adds nothing.
                        if (compData.Name == "mssql" && ((string)compData.config["DatabaseList"]) != "")
                        {
                            string[] dbList = ((string)compData.config["DatabaseList"]).Split(',');
                            foreach (string dbName in dbList)
                            {
                                // A DatabaseList of "a,b" on site "s1" adds "a,s1" and "b,s1".
                                // Database names come from a comma split, so they never contain a
                                // comma themselves.
                                dblist.Add(dbName + "," + siteData.Name);
                            }
                        }
                    }
                }
            }
            return dblist;
        }
        protected override void
        OnInit ( EventArgs e )
        {
            InitializeComponent () ;
            base.OnInit ( e ) ;
        }
        private void
        InitializeComponent ()
        {
            this.ID = "w3svcparkeddomain" ;
            this.Load += new EventHandler (Page_Load);
        }
    }


}


namespace Minonex.Services.MSSQL
{

	public class MSSQLdatabaseList : Fliplist
	{
        // Load and configure components
		protected override void
        OnInit ( EventArgs e )
		{
			base.OnInit ( e );
			this.ID = "MSSQLDBs" ;
			ShowAlwaysAllItems = true;
			Title = _("MSGID_WVH_DFB1299");
			// These column ids match the data table columns "dbname" and "site" built by
			// MSSQLDatabaseListData.
			AddColumn ( "dbname", _("MSGID_WVH_1B8C70B0") , true, true, false);
			AddColumn ( "site", _("MSGID_WVH_CCA87B9") , true, true, false );
		}
	}
}

namespace Minonex.Services.MSSQL
{
    public class MSSQLDatabaseListData : DataSource
    {
        private ArrayList m_databaselist;

        public
        MSSQLDatabaseListData(ArrayList al)
        {
            m_databaselist = al;
        }

        protected override DataView
        GetData()
        {
            DataTable dt = new DataTable("Fliplist Data Table");
            dt.Columns.Add(new DataColumn("dbname", typeof(string)));
            dt.Columns.Add(new DataColumn("site", typeof(string)));

            DataRow newRow ;
            foreach(string line in m_databaselist)
            {
                newRow = dt.NewRow();
                // Index 0 is the database name and index 1 the site name, in the order getdblist
                // joined them.
                newRow["dbname"] = line.Split(',')[0];
                newRow["site"] = line.Split(',')[1];
                dt.Rows.Add ( newRow ) ;
            }
            return dt.DefaultView;
        }
    }
}
