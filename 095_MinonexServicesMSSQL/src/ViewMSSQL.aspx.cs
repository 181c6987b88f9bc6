/*
 * Shows the organization's database login name and links to its chosen database tools on a
 * read-only form. RenderForm fetches the user, URL and tool ids from the backend. If any of those
 * calls throws, the page shows an error block with the exception message instead of the form. On
 * the first request Page_Load fills the form's text area with the HTML built by getDisplayContent.
 */
using System;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.CP.Lib;
using System.Collections;
using System.Data;
using Minonex.WVH;
using Minonex.Lib.DataBase;

namespace Minonex.Services.MSSQL
{
	public class ViewMSSQL : MSSQLsvcOrgAdminPage
	{
        MSSQLForm mySQLForm;

        String url;
        String user;
        ArrayList databasetools;

        public ViewMSSQL()
        {
        }

        private String getDisplayContent(String url, String user)
        {
            String message = "";

            message += _("MSGID_WVH_944141E");
            message += "<br><br>";

            message += _("MSGID_WVH_BF541DE");

            message += "<b>\"" + user + "\" </b>";

            message += _("MSGID_WVH_C720DF5");
            message += "<br><br>";


            message += _("MSGID_WVH_885284F");

            bool exists = false;

            // Tools are listed only when the backend returned at least one id; otherwise, or when
            // no table row matches, the fallback message is appended.
            if (databasetools != null && databasetools.Count > 0)
            {
                IDictionaryEnumerator links = GetToolsList();

                while (links.MoveNext())
                {
                    exists = true;
                    // The hashtable maps tool name to target, so each link's href and visible text
                    // are the target, and its window name is the tool name.
                    message += "<br><a href=\"" + links.Value + "\" TARGET=\"" + links.Key + "\">" + links.Value + "</a>";
                }
            }

            if (!exists)
            {
                message += "<br>" + _("MSGID_WVH_33B4E343");
            }

            return message;
        }

        private IDictionaryEnumerator GetToolsList()
        {
            // Links come out in hashtable order, not in the order of the tool table.
            Hashtable toolsList = new Hashtable();

            IProvEngineConn ProvEng = Minonex.CP.ConnectionManager.CurrentProvEngine();
            SearchObject so = new SearchObject();
            so.AddComparison("ToolType", "Microsoft SQL Server 2005");
            DataTable dbTools = ProvEng.GetDBToolsList("", so);
            foreach (DataRow row in dbTools.Rows)
            {
                // Contains compares with Equals, so the backend list must hold id strings such as
                // "7" to match row["id"].ToString().
                if (databasetools.Contains(row["id"].ToString()))
                {
                     toolsList.Add(row["toolname"].ToString(), row["target"].ToString());
                }
            }

            return toolsList.GetEnumerator();
        }

        private String getErrorContent(String message)
        {
            String errorMessage = "<h3>";
            errorMessage += _("MSGID_WVH_8B1DC67");
            errorMessage += "</h3>";
            errorMessage += _("MSGID_WVH_1EAB0C9F");

            errorMessage += "<br><i>" + message + "</i>";

            return errorMessage;

        }

        private void Page_Load(object sender, EventArgs e)
		{
            if (!IsPostBack)
            {
                // mySQLForm is assigned only in RenderForm, so child controls are ensured first to
                // have it built before LoadData uses it.
                EnsureChildControls();
                mySQLForm.LoadData( getDisplayContent(url, user));

            }
		}

        public override void
        RenderForm()
        {
            String err = "";

            try
            {
                user = VSCBackend.GetMSSQLUser();
                url = VSCBackend.GetMSSQLUrl();
                databasetools = VSCBackend.DatabaseToolList();
            }
            catch (Exception e)
            {
                err = e.Message;
            }


            Html html =null;

            // Any backend failure leaves err set and replaces the whole form with the error text.
            if (err != "")
            {
                html = new Html(getErrorContent(err));
            }
            else
            {

                html = new Html();
                mySQLForm = new MSSQLForm();
                mySQLForm.Title = _("MSGID_WVH_1FC3609D");
                HelpId = "wvh_using_sqladmin"; 
                mySQLForm.HasButtons = false;
                html += mySQLForm;
            }

            this.SetHtml(html);
        }

        protected override void
        OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void
        InitializeComponent()
        {
            this.ID = "ViewMSSQL";
            this.Load += new System.EventHandler(this.Page_Load);

        }
	}

     public class MSSQLForm : FormTable
    {

        protected override void OnInit(EventArgs e)
        {
                TextAreaRow row = null;
                row = new TextAreaRow("messageData", _("MSGID_WVH_A4A3EF3"));
                row.AddStyle = FormTableRowStyle.Readonly;
                // The message carries HTML markup, so encoding is turned off to render that markup
                // instead of showing it as text.
                row.EncodeHtml = false;
                Rows.Add(row);

        }

        public void LoadData(String reportData)
        {
            Hashtable props = new Hashtable();
            props.Add("messageData", reportData);
            SetFormProperties(props);
        }

    }

}
