/*
 * Organisation page for adding a MySQL database. RenderForm builds a MySQLDatabaseInfoForm in Add
 * mode, and Page_Load seeds it with the site prefix: the working domain with dots turned into
 * underscores, plus three underscores. PrefixTextBoxRow shows a recognised prefix as a fixed label
 * before the text box and joins the two again on read, so the name sent to AddMySQLDatabase
 * carries that prefix.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.CP.siteadmin;
using Minonex.WVH.ServiceFrontendPlugin;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Services.MySQL
{
  /// <summary>
  /// Summary description for MySQLDatabase.
  /// </summary>
  public class create_MySQLDatabase : MySQLOrgAdminPage
  {
    private MySQLDatabaseInfoForm m_createdatabase;


    private void Page_Load(object sender, System.EventArgs e)
    {
      if (!IsPostBack)
      {
        EnsureChildControls();
        m_createdatabase.LoadForm();
      }
    }

    public override void RenderForm()
    {
      Html h = new Html();

      m_createdatabase = new  MySQLDatabaseInfoForm();

      m_createdatabase.Title = _("MSGID_WVH_157B75B5");

      // Mode must be set before the form's OnInit runs, because OnInit adds the dbname row only in
      // Add mode; without it the form has no input.
      m_createdatabase.Mode = FormTableMode.Add;

      HelpId = "mysql_add_mysql_database";

      m_createdatabase.Command += new CommandEventHandler(Form_Action_Handler);

      h += m_createdatabase;

      SetHtml(h);
    }


    private void Form_Action_Handler(Object sender, CommandEventArgs e)
    {
      // Commands other than cancel and add are ignored.
      switch (e.CommandName)
      {
        case "cancel":
          Response.Redirect("list_MySQLDatabase.aspx");
          break;
        case "add":
          if (Page.IsValid)
          {
            try
            {
              VSCBackend.AddMySQLDatabase(m_createdatabase.GetData());
              Response.Redirect("list_MySQLDatabase.aspx");
            }
            catch (Exception err)
            {
              // When the backend call fails, the page stays where it is and shows the error
              // instead of redirecting.
              SetErrorMessage(_("MSGID_WVH_19000C79"), err);
            }
          }
          break;
      }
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
      this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
  }

  // Render the create MySQL database form
  class MySQLDatabaseInfoForm : FormTable
  {
    override protected void OnInit(EventArgs e)
    {
      if (Mode == FormTableMode.Add)
      {
        PrefixTextBoxRow Row = new PrefixTextBoxRow("dbname", _("MSGID_WVH_AC0FD51"), FormTableFlags.Required);
        Row.EditStyle = FormTableRowStyle.Column;
        Rows.Add(Row);
      }
    }

    public void LoadForm()
    {
      SortedList Data = new SortedList();

      // Seeds the prefix alone. For a working domain my.site this gives my_site___, which
      // OnDataItem moves entirely into the label, leaving the text box empty.
      Data["dbname"] = Globals.WorkingDomain.Replace(".", "_") + "___" ;
      SetFormProperties(Data);
    }

    public string GetData()
    {
      IDictionary Data = GetFormProperties();

      string db = (string) Data["dbname"];
      
      return db;
    }
  }


  /// <summary>
  /// Summary description for PrefixTextBoxRow.
  /// </summary>
  internal class PrefixTextBoxRow : TextBoxRow
  {
 
    private Label _prefixCtrl;

    public PrefixTextBoxRow(string id, string label)
      : this(id, label, FormTableFlags.None)
    {
    }

    public PrefixTextBoxRow(string id, string label,
                    FormTableFlags flags)
      : base(id, label, flags)
    {
    }

    /// <include file='uddocs.xml' path='uddocs/members[@name="FormTableRow"]/CreateRightEditColumn/*' />
    public override void CreateRightEditColumn(TableCell cell)
    {
      _prefixCtrl = new Label();

      // a label and a space
      cell.Controls.Add(_prefixCtrl);
      cell.Controls.Add(HtmlUtil.nbsp());
      base.CreateRightEditColumn(cell);
    }

    protected override object GetDataItem()
    {
      try
      {
        if (m_dataControl is TextBox )
        {
          // Rebuilds the full name as label text plus typed text, e.g. my_site___ and shop give
          // my_site___shop; any failure reads as null.
          return _prefixCtrl.Text + (string)base.GetDataItem();
        }
        return base.GetDataItem();
      }
      catch
      {
        return null;
      }
    }

    protected override void OnDataItem(object item)
    {
      if (m_dataControl is TextBox )
      {
        // The item is expected to be a string; anything else gives null here, and IndexOf below
        // would then throw.
        string text = (item as string);
        // Replace swaps characters one for one, so the prefix length is the domain length plus the
        // three underscores; for my.site that is 7 + 3 = 10.
        int prefixlen = Globals.WorkingDomain.Length+3;
        int indx = text.IndexOf(Globals.WorkingDomain.Replace(".", "_") + "___") ;

        string tmp1, tmp2;
        tmp1 = "";
        tmp2 = text;

        // Everything up to and including the first prefix goes to the label and the rest to the
        // text box; with no prefix the label stays empty and the whole text remains editable.
        if (indx != -1)
        {
          tmp1 = text.Substring(0, indx + prefixlen) ;
          tmp2 = text.Substring(indx + prefixlen);
        }

        _prefixCtrl.Text = tmp1;
        ((TextBox)m_dataControl).Text = tmp2;
      }
      else
      {
        base.OnDataItem(item);
      }
    }

  }

}
