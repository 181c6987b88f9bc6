/*
 * Creates a database for the organization through a form whose name field shows a fixed prefix
 * label followed by an editable part. RenderForm builds the form in add mode and hooks up its
 * commands. On the first request Page_Load pre-fills the field with the domain-derived prefix, and
 * PrefixTextBoxRow splits that into the label and an empty text box. On "add" the label and the
 * typed text are joined back into the full name and sent to the backend, and the page returns to
 * the database list.
 */
using System;
using System.Collections;
using System.Web.UI.WebControls;

using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.MSSQL
{
    public class create_MSSQLDatabase :
        MSSQLsvcOrgAdminPage
    {
        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                EnsureChildControls();
                m_createdatabase.LoadForm();
            }
        }

        MSSQLDatabaseInfoForm m_createdatabase;

        public override void
        RenderForm()
        {
            Html html = new Html();

            m_createdatabase = new MSSQLDatabaseInfoForm();
            m_createdatabase.Title = _("MSGID_WVH_3506F53");
            // Mode is set before the form joins the page, because its OnInit adds the name row
            // only in add mode.
            m_createdatabase.Mode = FormTableMode.Add;
            this.HelpId = "MSSQL_add_MSSQL_database";
            m_createdatabase.Command +=
                 new CommandEventHandler(Form_Action_Handler);
            html += m_createdatabase;

            this.SetHtml(html);
        }

        private void
        Form_Action_Handler(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "cancel":
                    Response.Redirect(
                    "list_MSSQLDatabase.aspx");
                    break;
                case "add":
                    // Failed validation keeps the user on the form without calling the backend.
                    if (Page.IsValid == false)
                    {
                        break;
                    }
                    try
                    {
                        VSCBackend.AddMSSQLDatabase(m_createdatabase.GetData());
                        // Passing false stops Redirect from ending the response. Ending it would
                        // throw a ThreadAbortException, which the catch below would intercept.
                        Response.Redirect("list_MSSQLDatabase.aspx", false);
                    }
                    catch (Exception ee)
                    {
                        this.SetErrorMessage(_("MSGID_WVH_398E7457"), ee);
                    }
                    break;
            }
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
            this.Load += new EventHandler(Page_Load);
        }
    }

    internal class MSSQLDatabaseInfoForm : FormTable
    {
        protected override void OnInit(EventArgs e)
        {
            // Only add mode gets a name row; in any other mode the form has no rows.
            if (Mode == FormTableMode.Add)
            {
                FormTableRow row = null;
                row = new PrefixTextBoxRow("dbname",
                  _("MSGID_WVH_1251358B"), FormTableFlags.IsSubscription);
                row.EditStyle = FormTableRowStyle.Active;
                Rows.Add(row);
            }
        }

        public void LoadForm()
        {
            SortedList props = new SortedList();
            // Dots become underscores and "_db___" is appended, so the domain "a.b" yields
            // "a_b_db___".
            props["dbname"] = Globals.WorkingDomain.Replace(".", "_") + "_db___";
            SetFormProperties(props);
        }

        public string GetData()
        {
            IDictionary data = GetFormProperties();
            // Holds the prefix joined with the typed part, e.g. "a_b_db___" plus "sales" gives
            // "a_b_db___sales".
            string dbname = (string)data["dbname"];
            return dbname;
        }

        }

    internal class PrefixTextBoxRow : TextBoxRow
    {

        System.Web.UI.WebControls.Label _prefixCtrl;
        public
        PrefixTextBoxRow(string id, string label)
            : this(id, label, FormTableFlags.None)
        {

        }

        public
        PrefixTextBoxRow(string id,
                  string label, FormTableFlags flags)
            : base(id, label, flags)
        {

        }

        public override void
        CreateRightEditColumn(TableCell cell)
        {
            // The label has to exist before OnDataItem runs, because that method writes the prefix
            // into it.
            _prefixCtrl = new System.Web.UI.WebControls.Label();
            cell.Controls.Add(_prefixCtrl);
            cell.Controls.Add(HtmlUtil.nbsp());
            base.CreateRightEditColumn(cell);
        }


        protected override object
        GetDataItem()
        {
            try
            {
                if ((m_dataControl as TextBox) != null)
                {
                    // Puts the prefix label's text in front of the typed text; any exception makes
                    // the returned value null.
                    return _prefixCtrl.Text + (string)base.GetDataItem();
                }
                else
                {
                    return base.GetDataItem();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override void
        OnDataItem(object item)
        {
            if ((m_dataControl as TextBox) != null)
            {
                string s = item as string;
                // Replacing dots with underscores keeps the domain's length, and "_db___" adds six
                // characters, so this is the full prefix length: 3 + 6 = 9 for "a.b".
                int testbedDomainLength = Globals.WorkingDomain.Length + 6;
                int testbedDomainIndex = s.IndexOf(
                    Globals.WorkingDomain.Replace(".", "_") + "_db___");

                string prefix = "";
                string MSSQLDatabase = s;

                // For "a_b_db___sales" the marker is found at index 0, which gives the prefix
                // "a_b_db___" and the name "sales". Without the marker, the whole string goes into
                // the text box and the label stays empty.
                if (testbedDomainIndex != -1)
                {
                    prefix = s.Substring(0, testbedDomainIndex + testbedDomainLength);
                    MSSQLDatabase = s.Substring(testbedDomainIndex + testbedDomainLength);
                }

                _prefixCtrl.Text = prefix;
                ((TextBox)m_dataControl).Text = MSSQLDatabase;
            }
            else
                base.OnDataItem(item);
        }
        }

}
