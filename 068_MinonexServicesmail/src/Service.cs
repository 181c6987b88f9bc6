/*
 * Provides control-panel pages and form pieces for a mail service: per-user aliases and forwards,
 * and organisation-level mailing list members and domain aliases. Three base page classes each
 * create a mail backend lazily and refuse to return it while its Config is null, so any backend
 * call from a derived page can throw a service-disabled exception. Each page builds its UI in
 * RenderForm and wires Command handlers on fliplists and forms. On add or remove it calls the
 * backend and then redirects to a list page. Data source classes turn backend arrays into
 * DataTable views whose column names match the fliplist column keys.
 */
using System;
using System.ComponentModel;

namespace Minonex.Services.mail
{

using System.Collections;
using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.Exceptions;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Common;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.I18N;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.CP.Lib.Virtual;
using Minonex.CP.siteadmin;
using Minonex.CP.useradmin;
using Minonex.WVH;

/// <summary>
/// Base for org-admin pages that act on a user; it exposes only the user-level backend.
/// </summary>
public class mailsvcUserOrgAdminPage : VirtualServiceComponentUserOrgAdminPage
{
    //Virtual Service Component User Backend
    private mailVSCUBackend _VSCUBackend;

    /// <summary>
    /// Creates the backend at most once per page instance but checks Config on every access, so
    /// while the service is unconfigured each call throws instead of returning a backend without
    /// settings; derived pages may override it.
    /// </summary>
    protected virtual mailVSCUBackend VSCUBackend
    {
        get
        {
            // Lazzy Construction
            if (_VSCUBackend == null)
            {
                _VSCUBackend = new mailVSCUBackend();
            }
            if (_VSCUBackend.Config == null)
            {
                throw new Exception("The service is currently disabled. Please contact your Administrator for enabling.");
            }
            return _VSCUBackend;
        }
    }
}
/// <summary>
/// Adds one user alias after checking it against the existing user names.
/// </summary>
public class AddUserAlias : mailsvcUserOrgAdminPage
{
    /// <summary>
    /// Created in RenderForm and read by Add_UserAlias, so RenderForm must have run before the add
    /// command is handled.
    /// </summary>
    private UserAliasForm m_Form;
    string ErrMsg = "";
    /// <summary>
    /// Filled by getadminlist and walked by the duplicate check.
    /// </summary>
    private UserInfoList userList;
    
    /// <summary>
    /// Forces child-control creation on the first request; postbacks are left to the framework's
    /// own control creation.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            EnsureChildControls();
        }
    }
    
    private void Add_UserAlias(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
    {
        switch (e.CommandName) 
        {
            case "add":
                // Form validators, such as the required-field check, must pass before anything
                // reaches the provisioning engine or backend.
                if (!Page.IsValid) 
                {
                    return;
                }
                try 
                {
                    // A new SearchObject with no settings made here is used for the lookup.
                    SearchObject s = new SearchObject();
                    bool exists = false;
                    String strUserAlias = m_Form.GetUserAlias();
                    userList = getadminlist(s);
                    for (int i = 0; i < userList.totalcount; i ++)
                    {
                        String[] str = userList.users[i].User.UserName.Split('@');
                        String strNewUser = str[0].ToString() + "@" + userList.users[i].User.OUName;
                        if(strUserAlias.CompareTo(str[0].ToString()) == 0 || strUserAlias.CompareTo(strNewUser) == 0)
                        {
                            exists = true;
                            break;
                        }
                    }
                    // Format rules are checked only after the duplicate test passes; a name that
                    // fails them shows a localized message and nothing is added.
                    if(exists != true)
                    {
                        if(!MailGeneraicValidator.UserAliasNameValidate(m_Form.GetUserAlias(), ref ErrMsg))   
                        {
                            SetErrorMessage(_("MSGID_MAIL_B329C62"));
                            return;
                        }
                        // The alias is read from the form again here; it comes from the same form
                        // properties as strUserAlias.
                        VSCUBackend.AddUserAlias(m_Form.GetUserAlias());
                        // Passing false leaves the response running, so no ThreadAbortException
                        // reaches this catch; it sees only lookup, validation or backend errors.
                        Response.Redirect("ListUserAliases.aspx", false);
                    }
                    else
                    {
                        SetErrorMessage("The user name already exist!");
                    }
                } 
                catch (Exception ex) 
                {
                    // Any failure, including the service-disabled exception from VSCUBackend, is
                    // formatted into a localized message and shown on the page instead of escaping
                    // it.
                    SetErrorMessage(string.Format(this._("MSGID_MAIL_38DC1B2E"), Helper.GetLocalizedMessage(ex)));
                }
                break;

            case "cancel":
                Response.Redirect("ListUserAliases.aspx", false);
                break;
        }
    }

    /// <summary>
    /// Builds the one-row add form; its Command subscription routes both the add and cancel buttons
    /// to Add_UserAlias.
    /// </summary>
    public override void RenderForm() 
    {
        Html html = new Html();
        
        m_Form = new UserAliasForm();
        m_Form.Title = this._("MSGID_MAIL_2B1264C4");
        m_Form.Mode = FormTableMode.FORM_FORCE_ADD;
        m_Form.Command += new System.Web.UI.WebControls.CommandEventHandler(Add_UserAlias);
        HelpId = "wvh_adding_a_new_user_alias";
        html += m_Form;      
        SetHtml(html);
    }

    /// <summary>
    /// The Load handler is attached before the base class initialises.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {       
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// Uses the current provisioning-engine connection, and assigns the userList field as well as
    /// returning it; the second argument to GetUserInfoList is false.
    /// </summary>
    public UserInfoList getadminlist(SearchObject s)
    {
        IProvEngineConn PEConn = ConnectionManager.CurrentProvEngine();
        userList = PEConn.GetUserInfoList(s, false);

        return userList;
    }
}
/// <summary>
/// Exposes an array of forward addresses to a fliplist one page at a time, as a single-column
/// table.
/// </summary>
public class EmailForwardListData : DataSource 
{
    public  ForwardAddress[] m_EmailForwardList;
    public EmailForwardListData(ForwardAddress[] EmailForwardList) {
        m_EmailForwardList = EmailForwardList;
    }
    /// <summary>
    /// A null array makes Length throw; the catch turns that into zero items, so an empty or
    /// missing list reports 0.
    /// </summary>
    public override int ItemCount 
    {
        get 
        {
            try 
            {
                return m_EmailForwardList.Length;
            } 
            catch (Exception) 
            {
                return 0;
            }
        }
    }
    /// <summary>
    /// Returns only the rows of the requested page. Example: page 2 with a page size of 10 and 25
    /// items gives start 20 and end min(30, 25) = 25, so rows 20 to 24. A negative page is clamped
    /// to start 0. A page past the end, such as page 5, gives start 50 and end 25, so the loop adds
    /// no rows.
    /// </summary>
    public override System.Data.DataView GetPage(int page) 
    {
        System.Data.DataTable d = new System.Data.DataTable("Fliplist Data Table");
        d.Columns.Add(new System.Data.DataColumn("ForwardAddress", typeof(string)));
        int start = Math.Max(0,page*m_PageSize);
        int end = Math.Min(start+m_PageSize, ItemCount);
        for (int i = start; i < end; i++) 
        {
            System.Data.DataRow dr = d.NewRow();
            dr["ForwardAddress"] = m_EmailForwardList[i].EmailAddress;
            d.Rows.Add(dr);
        }
        return d.DefaultView;
    } 
}
/// <summary>
/// Base for user-level pages; it holds both an org-level and a user-level backend, each built
/// lazily and guarded on Config in the same way.
/// </summary>
public class mailsvcUserAdminPage : VirtualServiceComponentUserPage
{

    //Virtual Service Component Backend
    private mailVSCBackend _VSCBackend;

    /// <summary>
    /// The two backends are created and checked separately, so reading one never constructs the
    /// other.
    /// </summary>
    protected virtual mailVSCBackend VSCBackend
    {
        get
        {
            // Lazzy Construction
            if (_VSCBackend == null)
            {
                _VSCBackend = new mailVSCBackend();
            }
            if (_VSCBackend.Config == null)
            {
                throw new Exception("The service is currently disabled. Please contact your Administrator for enabling.");
            
            }
            return _VSCBackend;
        }
    }

    //Virtual Service Component User Backend
    private mailVSCUBackend _VSCUBackend;

    protected virtual mailVSCUBackend VSCUBackend
    {
        get
        {
            // Lazzy Construction
            if (_VSCUBackend == null)
            {
                _VSCUBackend = new mailVSCUBackend();
            }
            if (_VSCUBackend.Config == null)
            {
                throw new Exception("The service is currently disabled. Please contact your Administrator for enabling.");
            }
            return _VSCUBackend;
        }
    }
}
/// <summary>
/// Shows the current user's forward addresses, with an add form on the same page.
/// </summary>
public class ListUserForwards : mailsvcUserAdminPage
{
    private EmailForwardForm m_Form;
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            EnsureChildControls();
        }
    }
    private void Add_Forward(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
    {
        switch (e.CommandName) 
        {
            case "add":
                if (!Page.IsValid) 
                {
                    return;
                }
                try 
                {
                    // After the add, the page is reloaded so the list is fetched again from the
                    // backend.
                    VSCUBackend.AddForward(m_Form.GetForward());
                    Response.Redirect("ListUserForwards.aspx", false);
                } 
                catch (Exception ex) 
                {
                    SetErrorMessage(string.Format(this._("MSGID_MAIL_3259812"), Helper.GetLocalizedMessage(ex)));
                }
                break;

            case "cancel":
                // Cancel leaves for the user admin area rather than reloading this page.
                Response.Redirect("/admin/useradmin", false);
                break;
        }
    }
    /// <summary>
    /// The forward list is fetched while rendering, so a disabled service throws here, outside the
    /// try/catch used by the add handler.
    /// </summary>
    public override void RenderForm() 
    {
        Html html = new Html();

        EmailForwardList fliplist = new EmailForwardList();
        fliplist.Command += new System.Web.UI.WebControls.CommandEventHandler(EmailForward_Action_Handler);
        ForwardAddress[] forwardList = VSCUBackend.GetForwardList();
        fliplist.DataSource = new EmailForwardListData(forwardList);
        html += fliplist;
        html += HtmlUtil.Br();

        m_Form = new EmailForwardForm();
        m_Form.Title = this._("MSGID_MAIL_EEE25D9");
        m_Form.Mode = FormTableMode.FORM_FORCE_ADD;
        m_Form.Command += new System.Web.UI.WebControls.CommandEventHandler(Add_Forward);
        HelpId = "wvh_Adding_forward_email_addresses";
        html += m_Form;      
        SetHtml(html);
    }
    
    /// <summary>
    /// Acts only on "remove" and passes the command argument to the backend as the forward to
    /// delete; a backend failure is not caught in this handler.
    /// </summary>
    private void EmailForward_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
    {
        String selectedForward = e.CommandArgument.ToString();
        switch (e.CommandName) 
        {
            case "remove":
                VSCUBackend.DeleteForward((string)e.CommandArgument);
                Response.Redirect("ListUserForwards.aspx", false);
                break;
        }
    } 
    
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {       
        this.Load += new System.EventHandler(this.Page_Load);
    }
}
/// <summary>
/// Base for org-admin pages; it exposes only the org-level backend.
/// </summary>
public class mailsvcOrgAdminPage : VirtualServiceComponentOrgAdminPage
{

    //Virtual Service Component Backend
    private mailVSCBackend _VSCBackend;

    protected virtual mailVSCBackend VSCBackend
    {
        get
        {
            // Lazzy Construction
            if (_VSCBackend == null)
            {
                _VSCBackend = new mailVSCBackend();
            }
            if (_VSCBackend.Config == null)
            {
                throw new Exception("The service is currently disabled. Please contact your Administrator for enabling.");
            }
            return _VSCBackend;
        }
    }
}
/// <summary>
/// Lists the members of the mailing list named in the query string, and lets the admin add or
/// remove members.
/// </summary>
public class ListMailingListMembers : mailsvcOrgAdminPage
{
    private MailingListMemberForm m_Form;

	/// <summary>
	/// The stored name is overwritten only when the parameter is present, so a request without it
	/// keeps the value already held in ViewState.
	/// </summary>
	protected override void ReadQueryString() 
    {
		base.ReadQueryString();
		if ((Request["selectedMailingList"] != null)){
			this.mailingList = Request["selectedMailingList"];
		}
	}

	/// <summary>
	/// Held in ViewState so the list name survives postbacks; it is null when never set.
	/// </summary>
	protected string mailingList
	{
		get { return ViewState["selectedMailingList"] as string; }
		set { ViewState["selectedMailingList"] = value;	}
	} 
          
    private void Add_MailingListMember(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
    {
        switch (e.CommandName) 
        {
            case "add":
                if (!Page.IsValid) 
                {
                    return;
                }
                try 
                {
                    // The form values are read under the same keys that MailingListMemberForm used
                    // for its rows.
                    MailingListMember m = new MailingListMember(m_Form.GetMailingListMemberName(), m_Form.GetMailingListMemberEmail());
                    VSCBackend.AddMailingListMember(this.mailingList, m);
                    // The redirect puts the list name back in the query string, so ReadQueryString
                    // can restore it on the next request.
                    Response.Redirect(string.Format("ListMailingListMembers.aspx?selectedMailingList={0}", mailingList), false);
                } 
                catch (Exception ex) 
                {
                    SetErrorMessage(string.Format(this._("MSGID_MAIL_396D647A"), Helper.GetLocalizedMessage(ex)));
                }
                break;

            case "cancel":
                Response.Redirect("ListMailingLists.aspx", false);
                break;
        }
    }

    public override void RenderForm() 
    {
        Html html = new Html();
        
        MailingListMemberList fliplist = new MailingListMemberList();
        fliplist.Command += new System.Web.UI.WebControls.CommandEventHandler(MailingListMembers_Action_Handler);
        // The data source keeps the backend and the list name and asks for the members only when
        // the fliplist requests data.
        fliplist.DataSource = new MailingListMemberListData(VSCBackend, this.mailingList);
        html += fliplist;
        html += HtmlUtil.Br();
        
        m_Form = new MailingListMemberForm();
        m_Form.Title = this._("MSGID_MAIL_30AE0701");
        m_Form.Mode = FormTableMode.FORM_FORCE_ADD;
        m_Form.Command += new System.Web.UI.WebControls.CommandEventHandler(Add_MailingListMember);
        HelpId = "wvh_Adding_a_new_mailing_list_member";
        html += m_Form;      
        SetHtml(html);
    }
    
    private void MailingListMembers_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
    {
        // Command names other than "remove" are ignored.
        if (e.CommandName != "remove")
        {
            return;
        }
        string buffer = e.CommandArgument.ToString();
        try 
        {
            VSCBackend.DeleteMailingListMember(this.mailingList, (string)e.CommandArgument);
        } 
        catch (Exception ex) 
        {
            string errMsg = string.Format(this._("MSGID_MAIL_2EB54023"), Helper.GetLocalizedMessage(ex));
            SetErrorMessage(errMsg);
        }
        // The redirect runs whether or not the delete succeeded, and it carries the list name
        // forward.
        Response.Redirect(string.Format("ListMailingListMembers.aspx?selectedMailingList={0}", mailingList), false);
    }  
}
/// <summary>
/// Fliplist of mailing list members, with a remove action on each row.
/// </summary>
public class MailingListMemberList : Fliplist 
{
    protected override void OnInit(EventArgs e) 
    {
        base.OnInit (e);
        ID = "mailinglistmembers";
        Title = this._("MSGID_MAIL_10D1F84C");
        // Used together with a data source that overrides GetData, which returns every member in
        // one view.
        ShowAlwaysAllItems = true;
        
        AddColumn("MailingListMemberEmail", _("MSGID_MAIL_2B636B2F"), true, false, false);      
        AddColumn("MailingListMemberName", _("MSGID_MAIL_2B759458"), true, false, false);
        // Keyed on MailingListMemberEmail, the same column name that MailingListMemberListData
        // writes, so both must be renamed together.
        ActionsColumn autoResponderActions = new ActionsColumn("MailingListMemberEmail");
        autoResponderActions.Actions += new Minonex.Lib.UI.Fliplist.Action(Minonex.Lib.UI.Fliplist.ActionType.ACTION_REMOVE);
        autoResponderActions.Command += new System.Web.UI.WebControls.CommandEventHandler(ParentCommandHandler);
        AddColumn(autoResponderActions);
    }
}
/// <summary>
/// Builds one row per member of a single mailing list, with name and email columns.
/// </summary>
public class MailingListMemberListData : DataSource 
{
    private mailVSCBackend _backend;
    private string _mailingList;
    public MailingListMemberListData(mailVSCBackend backend, string mailingList) 
    {
        _backend = backend;
        _mailingList = mailingList;
    }
    protected override System.Data.DataView GetData() 
    {
        // The backend is queried on every GetData call, so the view shows the current members
        // rather than a stored array.
        MailingListMember[] mailingList = _backend.GetMailingListMemberList(_mailingList);
        System.Data.DataTable d = new System.Data.DataTable("Fliplist Data Table");
        d.Columns.Add(new System.Data.DataColumn("MailingListMemberName", typeof(string)));
        d.Columns.Add(new System.Data.DataColumn("MailingListMemberEmail", typeof(string)));
        for (int i = 0; i < mailingList.Length; i++) 
        {
            System.Data.DataRow dr = d.NewRow();
            dr["MailingListMemberName"] = mailingList[i].MailingListMemberName;
            dr["MailingListMemberEmail"] = mailingList[i].MailingListMemberEmail;
            d.Rows.Add(dr);
        }
        return d.DefaultView;
    }
}
/// <summary>
/// Lists domain aliases, with a toolbar link to the add page and a remove action on each row.
/// </summary>
public class ListDomainAliases : mailsvcOrgAdminPage
{
    public override void RenderForm() 
    {
        Html html = new Html();

        DomainAliasList fliplist = new DomainAliasList();
        fliplist.GlobalActions.Add(new ToolbarLink(this._("MSGID_MAIL_30B8459C"), "AddDomainAlias.aspx"));
        fliplist.Command += new System.Web.UI.WebControls.CommandEventHandler(DomainAlias_Action_Handler);
        fliplist.DataSource = new DomainAliasListData(VSCBackend);
        HelpId = "wvh_Viewing_domain_aliases";
        html += fliplist;
        SetHtml(html);
    }
    /// <summary>
    /// Ignores commands other than "remove"; after the delete attempt it always reloads the list,
    /// and a failure only sets the error message.
    /// </summary>
    private void DomainAlias_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e) 
    {
        if (e.CommandName != "remove")
        {
            return;
        }
        string selectedDomainAlias = e.CommandArgument.ToString();
        try 
        {
            VSCBackend.DeleteDomainAlias((string)e.CommandArgument);
        } 
        catch (Exception ex) 
        {
            string errMsg = string.Format(this._("MSGID_MAIL_15E2D62"), Helper.GetLocalizedMessage(ex));
            SetErrorMessage(errMsg);
        }
        Response.Redirect("ListDomainAliases.aspx", false);
    }
}
/// <summary>
/// A single column of alias names under the DomainAlias key, which DomainAliasListData must also
/// use.
/// </summary>
public class DomainAliasList : Fliplist 
{
    protected override void OnInit(EventArgs e) 
    {
        base.OnInit (e);
        ID = "domainalias";
        Title = this._("MSGID_MAIL_EFF6097");
        ShowAlwaysAllItems = true;

        AddColumn("DomainAlias", _("MSGID_MAIL_34928AE2"), true, false, false);
        ActionsColumn autoResponderActions = new ActionsColumn("DomainAlias");
        autoResponderActions.Actions += new Minonex.Lib.UI.Fliplist.Action(Minonex.Lib.UI.Fliplist.ActionType.ACTION_REMOVE);
        autoResponderActions.Command += new System.Web.UI.WebControls.CommandEventHandler(ParentCommandHandler);
        AddColumn(autoResponderActions);
    }
}
/// <summary>
/// Asks the backend for the domain aliases on each GetData call and writes one row per alias.
/// </summary>
public class DomainAliasListData : DataSource 
{
    private mailVSCBackend _backend;
    public DomainAliasListData(mailVSCBackend backend) 
    {
        _backend = backend;
    }
    protected override System.Data.DataView GetData() 
    {
        DomainAlias[] aliasList = _backend.GetDomainAliasList();
        System.Data.DataTable d = new System.Data.DataTable("Fliplist Data Table");
        d.Columns.Add(new System.Data.DataColumn("DomainAlias", typeof(string)));
        for (int i = 0; i < aliasList.Length; i++) 
        {
            System.Data.DataRow dr = d.NewRow();
            dr["DomainAlias"] = aliasList[i].DomainAliasName;
            d.Rows.Add(dr);
        }
        return d.DefaultView;
    }
}
/// <summary>
/// One required email field under the "forward" key, read back by GetForward.
/// </summary>
public class EmailForwardForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new EmailRow("forward", this._("MSGID_MAIL_3938C5D4"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetForward() 
    {
        return (string) GetFormProperties()["forward"];
    }
}
/// <summary>
/// Edits the autoresponder's on/off flag, subject and message.
/// </summary>
public class VacationMessageForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        // The checkbox row takes an icon path from Globals.LoginLevelData, which must hold an
        // IconPath entry when the form initialises.
        Rows.Add(new CheckBoxRow("autoresponderonoff", this._("MSGID_MAIL_3AFECAE3"), Minonex.CP.Lib.Globals.LoginLevelData["IconPath"].ToString()));

        TextBoxRow autoResponderSubjectRow = new TextBoxRow("subject", this._("MSGID_MAIL_437DE57"));
        Rows.Add(autoResponderSubjectRow);

        TextBoxRow autoResponderMessageRow = new TextBoxRow("message", this._("MSGID_MAIL_297EAA50"));
        // The message box is given five rows of height.
        autoResponderMessageRow.Rows = 5;
        Rows.Add(autoResponderMessageRow);
    }
    /// <summary>
    /// The keys must match the row names registered in OnInit, or the values do not reach their
    /// fields.
    /// </summary>
    public void LoadForm(AutoResponder autoResponder) 
    {
        SortedList initialFormValues = new SortedList();
        initialFormValues.Add("autoresponderonoff", autoResponder.bAutoResponder);
        initialFormValues.Add("subject", autoResponder.AutoResponderSubject);
        initialFormValues.Add("message", autoResponder.AutoResponderMessage);
        SetFormProperties(initialFormValues);        
    } 

    /// <summary>
    /// Builds a new AutoResponder from the current form values; the (bool) unboxing throws if the
    /// checkbox value is not a boxed bool.
    /// </summary>
    public AutoResponder mapAutoResponderData()
    {
        AutoResponder autoResponder = new AutoResponder();
        System.Collections.IDictionary values = GetFormProperties();
        autoResponder.bAutoResponder = (bool)values["autoresponderonoff"];
        autoResponder.AutoResponderSubject = (string) values["subject"];
        autoResponder.AutoResponderMessage = (string)values["message"];
        return autoResponder;
    }
}
/// <summary>
/// Like the single-field forms after it, this registers one required row under a fixed key, and its
/// getter reads the same key back.
/// </summary>
public class UserAliasForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new TextBoxRow("useralias", this._("MSGID_MAIL_172CFD8E"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetUserAlias() 
    {
        return (string) GetFormProperties()["useralias"];
    }
}
public class DomainAliasForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new FQDNRow("domainalias", this._("MSGID_MAIL_2E7231FF"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetDomainAlias() 
    {
        return (string) GetFormProperties()["domainalias"];
    }
}
/// <summary>
/// The list name uses a UsernameRow, while the member form below uses an EmailRow.
/// </summary>
public class DistributionListForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new UsernameRow("distributionlist", this._("MSGID_MAIL_3B1701C5"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetDistributionList() 
    {
        return (string) GetFormProperties()["distributionlist"];
    }
}
public class DistributionListMemberForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new EmailRow("distributionlistmember",this._("MSGID_MAIL_14366DA0"),FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetDistributionListMember() 
    {
        return (string) GetFormProperties()["distributionlistmember"];
    }
}
public class MailingListForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new UsernameRow("mailinglistname", this._("MSGID_MAIL_3239D6E7"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetMailingListName() 
    {
        return (string) GetFormProperties()["mailinglistname"];
    }
}
/// <summary>
/// The row keys are the same names used as the member fliplist's column keys.
/// </summary>
public class MailingListMemberForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new EmailRow("MailingListMemberEmail", this._("MSGID_MAIL_2B636B2F"),FormTableFlags.FORM_FIELD_REQUIRED));
        Rows.Add(new TextBoxRow("MailingListMemberName", this._("MSGID_MAIL_2B759458"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetMailingListMemberName() 
    {
        return (string) GetFormProperties()["MailingListMemberName"];
    }
    public string GetMailingListMemberEmail() 
    {
        return (string) GetFormProperties()["MailingListMemberEmail"];
    }
}
public class SpamFilterForm : FormTable 
{
    protected override void OnInit(EventArgs e) 
    {
        Rows.Add(new TextBoxRow("spamfilteraddress", this._("MSGID_MAIL_1A4337B8"), FormTableFlags.FORM_FIELD_REQUIRED));
    }
    public string GetSpamFilterAddress() 
    {
        return (string) GetFormProperties()["spamfilteraddress"];
    }
}
/// <summary>
/// Form for the catch-all address, prefilled with the name passed to the constructor.
/// </summary>
public class CatchallUserForm : FormTable 
{
	string strUser;
    protected override void OnInit(EventArgs e) 
    {
		EmailRow addressRow = new EmailRow("catchalluser",
                this._("MSGID_MAIL_364412BC"),
                FormTableFlags.FORM_FIELD_REQUIRED);
        addressRow.EditStyle = FormTableRowStyle.FORM_LABELFORCE_ADD;
        Rows.Add(addressRow);
        // The constructor runs before OnInit, so strUser already holds the constructor argument
        // when the initial value is set here.
        SortedList initialFormValues = new SortedList();
        initialFormValues.Add("catchalluser", strUser);
        SetFormProperties(initialFormValues);
    }

	public CatchallUserForm(string strName)
	{
		strUser = strName;
	}

	/// <summary>
	/// The empty override body means no base pre-render logic runs for this form.
	/// </summary>
	protected override void OnPreRender(EventArgs e)
	{
	}

    public string GetCatchallUser() 
    {
        return (string) GetFormProperties()["catchalluser"];
    }
	
	/// <summary>
	/// The parameter shadows the field, so this replaces the displayed value while the strUser
	/// field keeps the constructor's value.
	/// </summary>
	public void LoadForm(string strUser)
	{
        SortedList initialFormValues = new SortedList();
        initialFormValues.Add("catchalluser", strUser);
        SetFormProperties(initialFormValues);        
	} 
}
}
