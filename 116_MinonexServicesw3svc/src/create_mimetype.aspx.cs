using System;
using System.ComponentModel;
using System.Data;
using Minonex;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.WVH.ServiceFrontendPlugin.Validations;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.T1.Service;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using System.Web.UI.WebControls;
using admin;
namespace Minonex.Services.w3svc 
{
public class create_mimetype : W3svcOrgAdminPage
{
	private MimeTypeInfoForm m_createmimetype;

	/// <summary>
	/// User code to initialize the page.
	/// </summary>
	private void Page_Load(object sender, System.EventArgs e)
	{
		if(!Page.IsPostBack)
		{
			EnsureChildControls();
			m_createmimetype.LoadForm();
		}
	}

	/// <summary>
	/// Render form.
	/// </summary>
	public override void RenderForm()
	{
		Html h = new Html();
		m_createmimetype = new MimeTypeInfoForm();
		m_createmimetype.Title = _("MSGID_WVH_32563EAB");
		m_createmimetype.Mode = FormTableMode.Add;
		HelpId = "iis_add_mime_type";
		// Register command handler for form.
		m_createmimetype.Command += new CommandEventHandler(Form_Action_Handler);
		h += m_createmimetype;
		SetHtml(h);
	}

	private void Form_Action_Handler(object sender, CommandEventArgs e)
	{
		switch (e.CommandName)
		{
			case "cancel":
				Response.Redirect ("list_mimetype.aspx");
				return;
			case "add":
				if (Page.IsValid)
				{
					try
					{
						MimeTypeInfo info = m_createmimetype.GetData ();
						// send to backend;
						EDictionary ed = EDictionary.Class2EDictionary (info); 
						VSCBackend.AddMimeType (ed);
						// note: we are ignoring error value.
						Response.Redirect ("list_mimetype.aspx", false);
					}
					catch (Exception ex) 
					{
						SetErrorMessage (_("MSGID_WVH_21EBA6D4"), ex);
					}
				}
				break;
			default:
				break;
		}
	}

    #region - Control Initializer -
    /// <summary>
    /// Overridden OnInit() method.
    /// </summary>
    /// <param name="e">A System.EventArgs that contains the event data.</param>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP .NET Web Forms Code-Behind Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
		
    /// <summary>
    /// Required method for Designer support - do not modify the contents of this method with the 
    /// code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        Load += new System.EventHandler (this.Page_Load);
    }
    #endregion
}
}
