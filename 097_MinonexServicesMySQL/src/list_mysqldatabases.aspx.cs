/*
 * Provider-level page that lists every MySQL database across all sites, together with the site it
 * belongs to. Page_Load first records an optional sid query value as the selected service.
 * RenderForm then gathers database names from the mysql component config of each site's WebHosting
 * service. It hands them to a two-column fliplist through the namespace-level
 * MySQLDatabaseListData, which expects name,site pairs.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib;
using Minonex.CP.siteadmin;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.Services.MySQL;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for list_mysqldatabases.
  /// </summary>
  public class list_mysqldatabases : MySQLISPAdminPage
  {
    private MySQLdatabaseList m_dblist;

    private void Page_Load(object sender, System.EventArgs e)
    { 
      // Runs before the postback check, so the sid value is applied on every request, postbacks
      // included.
      ReadQueryStr();
      if (!Page.IsPostBack)
      {
        EnsureChildControls();
      }
    }

    protected void ReadQueryStr()
    {
      string sid = Request["sid"];
      if (sid != null)
      {
        try
        {
          int serviceID = int.Parse(sid);
          Globals.LoginLevelData["ServiceID"] = serviceID;

          // still keep this just in case the th gui misses something
          Globals.LoginLevelData["SelectedService"] = serviceID;
        }
        catch (Exception inner)
        {
          // A non-integer sid stops the page with InternalErrorException carrying the bad value;
          // the login data is left unchanged because the assignments follow the parse.
          throw new InternalErrorException(string.Format("Invalid argument for ServiceID: {0}", sid), inner);
        }
      }
    }

    public override void RenderForm()
    {
      Html h = new Html();

      m_dblist = new MySQLdatabaseList();
      m_dblist.DataSource = new MySQLDatabaseListData(getdblist());

      HelpId = "isp_mysql_database_list";

      h += m_dblist;

      SetHtml(h);
    }


    private ArrayList getdblist()
    {
      ArrayList Results = new ArrayList();

      // Fetches all sites with their service data; only services named WebHosting and components
      // named mysql are inspected, and the names must match exactly, including case.
      SiteInfoList SitesInfo = ProvEngine.GetSiteInfoList(null, true);

      foreach (SiteInfo siteinfo in SitesInfo.sites)
      {
        SiteData SD = siteinfo.Site;

        foreach (VirtualServiceInfo VSInfo in siteinfo.Services)
          if (VSInfo.Name == "WebHosting")
          {
            foreach (VirtualServiceComponentData VSCInfo in VSInfo.VirtualServiceComponents)
              if (VSCInfo.Name == "mysql")
              {
                // DatabaseList is a comma-separated string, and an empty value skips the site;
                // e.g. "shop,blog" on site s adds "shop,s" and "blog,s".
                if ((string)VSCInfo.config["DatabaseList"] != "")
                {
                  string[] dblist = ((string)VSCInfo.config["DatabaseList"]).Split(',');
                  foreach (string dbitem in dblist)
                    Results.Add(dbitem + "," + SD.Name);
                }
              }

          }
      }

      return Results;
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.ID = "w3svcparkeddomain";

      Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }


  /// <summary>
  /// Summary description for MySQLdatabaseList.
  /// </summary>
  public class MySQLdatabaseList : Minonex.Lib.UI.Fliplist.Fliplist
  {

    override protected void OnInit(EventArgs e)
    {
      base.OnInit(e);

      this.ID = "MYSQLDBs";
      ShowAlwaysAllItems = true;

      Title = _("MSGID_WVH_19166685");

      AddColumn("dbname", _("MSGID_WVH_1B8C70B0"), true,  true, false);
      AddColumn("site", _("MSGID_WVH_CCA87B9"), true, true, false);
    }


  }

  /// <summary>
  ///  Data source for the Site FlipList.
  /// </summary>
  public class MySQLDatabaseListData : DataSource
  {
    private ArrayList m_databaselist;

    public MySQLDatabaseListData(ArrayList al)
    {
      m_databaselist = al;
    }

    protected override DataView GetData()
    {
      // create table
      DataTable dt = new DataTable("Fliplist Data Table");

      DataRow newRow;

      // add columns to table
      dt.Columns.Add(new DataColumn("dbname", typeof(string)));
      dt.Columns.Add(new DataColumn("site", typeof(string)));

      foreach (string dbsitestring in m_databaselist)
      {
        newRow = dt.NewRow();
        // Index 0 is the database and index 1 the site, so each entry needs at least one comma, or
        // index 1 throws IndexOutOfRangeException.
        newRow["dbname"] = dbsitestring.Split(',')[0];
        newRow["site"] = dbsitestring.Split(',')[1];
        dt.Rows.Add(newRow);
      }

      return dt.DefaultView;
    }
  }

}
