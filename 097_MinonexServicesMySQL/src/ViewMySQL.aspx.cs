/*
 * Organisation page that shows the site's MySQL login name and links to database management tools.
 * RenderForm fetches the user, the URL and the enabled tool ids from the backend, and renders only
 * an error block if any of these calls fails. Otherwise it adds a one-row MySQLForm. Page_Load
 * then fills that row with HTML from getDisplayContent, which calls GetToolsList to match the
 * enabled ids against the provisioning engine's MySQL tools.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.CP;
using Minonex.CP.Lib.Pages;
using Minonex.CP.siteadmin;
using Minonex.WVH;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH.ServiceFrontendPlugin;

namespace  Minonex.Services.MySQL
{
	/// <summary>
	/// Summary description for ViewMySQL.
	/// </summary>
	public class ViewMySQL : MySQLOrgAdminPage
	{
    private MySQLForm mySQLForm;

    private string url = null;
    private string user = null;
    private ArrayList databasetools = null;

    public ViewMySQL()
    {
    }

    private string getDisplayContent(string url, string user)
    {
      string CONTENT = "";

      CONTENT += _("MSGID_WVH_20CE3389");
      CONTENT += "<br><br>";

      CONTENT += _("MSGID_WVH_BF541DE");
      CONTENT += "<b>\"" + user + "\" </b>";
      CONTENT += _("MSGID_WVH_C720DF5");
      CONTENT += "<br><br>";

      CONTENT += _("MSGID_WVH_885284F");

      // Stays false when the tool list is null or empty, or when no engine row matches, so the
      // fallback line appears in each of those cases.
      bool boolToolFound = false;

      if (databasetools != null && databasetools.Count > 0)
      {
        IDictionaryEnumerator Enumerator = GetToolsList();

        {
          while (Enumerator.MoveNext())
          {
            boolToolFound = true;
            // Each match becomes a link whose href and text are the tool's target and whose window
            // name is the tool name; Hashtable order is unspecified, so the order of the links can
            // vary.
            CONTENT += "<br>" +
                "<a href=\"" + Enumerator.Value + "\" TARGET=\"" + Enumerator.Key + "\">" +
                Enumerator.Value +
                "</a>";
          }
        }
      }
      if (!boolToolFound)
      {
        CONTENT += "<br>" + _("No database management tool(s) found.");
      }
      return CONTENT;
    }

    /// <summary>This method will inturn call appropriate Minonex Call to get the
    /// list of Database management tools for the curretly active services</summary>
    /// <param name="" toolType="MySQL" />For Phase1, only MySQL tools are provided
    private IDictionaryEnumerator GetToolsList()
    {
      Hashtable Results = new Hashtable();

      // The engine returns every tool of type MySQL, and only rows whose id, as a string, appears
      // in databasetools are kept, so that list must hold string ids for Contains to match.
      IProvEngineConn objCPProvEngine = ConnectionManager.CurrentProvEngine();

      // retrieve list
      SearchObject so = new SearchObject();
      so.AddComparison("ToolType", "MySQL");

      DataTable dt = objCPProvEngine.GetDBToolsList("", so);

      foreach(DataRow dr in dt.Rows)
      {
        if (databasetools.Contains(dr["id"].ToString()))
        {
          // Keyed by tool name, so two matching rows with the same name make Hashtable.Add throw
          // ArgumentException.
          Results.Add(dr["toolname"].ToString(), dr["target"].ToString());
        }
      }
      return Results.GetEnumerator();
    }

    private string getErrorContent(string message)
    {
      string CONTENT = "<h3>";

      CONTENT += _("MSGID_WVH_1B8143AA");
      CONTENT += "</h3>";

      CONTENT += _("MSGID_WVH_1AED2F1C");
      CONTENT += "<br><i>" + message + "</i>";
      return CONTENT;
    }

    #region Event Handlers
    private void Page_Load(object sender, System.EventArgs e)
		{
			if( !Page.IsPostBack )
			{
				EnsureChildControls();

        // mySQLForm and the user field are set only in RenderForm, so EnsureChildControls must
        // come before this call.
        mySQLForm.LoadData(getDisplayContent(url, user));
			}
		}
		#endregion

    public override void RenderForm()
    {
      string error = "";

      try
      {
        user = VSCBackend.GetMySQLUser();
        url = VSCBackend.GetMySQLUrl();
        databasetools = VSCBackend.DatabaseToolList();
      }
      catch (Exception err)
      {
        error = err.Message;
      }

      // An exception from any of the three backend calls replaces the whole form with the error
      // block; an exception whose Message is empty falls through to the normal form.
      Html h = null;

      // CONFIGURATION error, show an error.
      if ( "" != error )
      {
        h = new Html(getErrorContent( error ));
      }
      else
      {
        h = new Html();
        mySQLForm = new MySQLForm();
        mySQLForm.Title = _("MSGID_WVH_38A9D094");

        HelpId = "wvh_using_phpMyAdmin";

        mySQLForm.HasButtons = false;

        h += mySQLForm;
      }

      SetHtml(h);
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
      this.ID = "ViewMySQL";

			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

  /// <summary>
  /// Summary description for MySQLForm.
  /// </summary>
  public class MySQLForm : FormTable
  {
    override protected void OnInit(EventArgs e)
    {
      TextAreaRow Row = new TextAreaRow("messageData", _("MSGID_WVH_29EAB2DE"));
      Row.AddStyle = FormTableRowStyle.Left;
      // HTML encoding is off so that the links and bold text built by getDisplayContent render as
      // markup instead of escaped text.
      Row.EncodeHtml = false;

      // add the messageType and Data rows
      Rows.Add(Row);
    }

    public void LoadData(string reportData)
    {
      Hashtable dataSet;
      dataSet = new Hashtable();

      // The key must match the row id "messageData" set in OnInit, so that SetFormProperties fills
      // that row.
      dataSet.Add("messageData", reportData);
      SetFormProperties(dataSet);
    }
  }
}
