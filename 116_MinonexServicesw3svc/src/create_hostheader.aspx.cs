/*
 * Adds a host header. RenderForm builds a HostHeaderInfoForm in Add mode with this page's command
 * handler attached. On the first request OnLoad fills the form. On "add", if the page is valid,
 * the form data goes to VSCBackend.AddHostHeader as an EDictionary and the user returns to
 * list_hostheader.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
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
using admin;
namespace Minonex.Services.w3svc 
{
public class create_hostheader : W3svcOrgAdminPage
{
	private HostHeaderInfoForm m_createhostheader;

	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);

		// LoadForm uses m_createhostheader, which only RenderForm assigns, so EnsureChildControls
		// runs first.
		if (!Page.IsPostBack)
		{
			EnsureChildControls();
			m_createhostheader.LoadForm();
		}
	}

	/// <summary>
	/// Render form.
	/// </summary>
	public override void RenderForm()
	{
		Html h = new Html();
		m_createhostheader = new HostHeaderInfoForm();
		m_createhostheader.Title = _("MSGID_WVH_7BA9845");
		m_createhostheader.Mode = FormTableMode.Add;
		HelpId = "iis_add_host_header";
		// Register command handler for form.
		m_createhostheader.Command += new CommandEventHandler(Form_Action_Handler);
		h += m_createhostheader;
		SetHtml(h);
	}

	private void Form_Action_Handler(object sender, CommandEventArgs e)
	{
		string errMsg;
		switch (e.CommandName)
		{
			case "cancel":
				Response.Redirect ("list_hostheader.aspx");
				return;
			case "add":
				// When validation fails nothing is sent and the form is shown again.
				if (Page.IsValid)
				{
					try
					{
						HostHeaderInfo info = m_createhostheader.GetData ();
						// send to backend;
						EDictionary ed = EDictionary.Class2EDictionary (info);
						// Passing false to Redirect leaves the response running, so no thread
						// abort reaches the catch below and shows up as a failed add.
						VSCBackend.AddHostHeader (ed);
						// note: we are ignoring error value.
						Response.Redirect ("list_hostheader.aspx",false);
					}
					catch (Exception ex) 
					{
						// Any exception from reading the form or from the backend shows this
						// message together with the exception, and the form stays open.
						errMsg = _("MSGID_WVH_2D8FE248");
						SetErrorMessage (errMsg, ex);
					}
				}
				break;
			default:
				break;
		}
	}
}
}
