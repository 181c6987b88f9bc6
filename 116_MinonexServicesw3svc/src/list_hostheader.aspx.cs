/*
 * Lists a site's host headers. RenderForm joins a HostHeaderList with a HostHeaderListData reading
 * from VSCBackend and adds a link to create_hostheader.aspx. A "remove" command converts the
 * clicked row's HostHeaderInfo to an EDictionary, passes it to VSCBackend.RemoveHostHeader, then
 * reloads the list.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex;
using Minonex.CoreLib;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.CP.Lib;
using Minonex.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using admin;
namespace Minonex.Services.w3svc 
{
public class list_hostheader : W3svcOrgAdminPage
{
	private HostHeaderList m_hostheaderlist;

	/// <summary>
	/// Render form.
	/// </summary>
	public override void RenderForm()
	{
		Html h = new Html ();
		m_hostheaderlist = new HostHeaderList ();
		m_hostheaderlist.GlobalActions.Add 
			(new ToolbarLink (_("MSGID_WVH_7BA9845"),"create_hostheader.aspx"));
		m_hostheaderlist.DataSource = new HostHeaderListData (VSCBackend); 
		m_hostheaderlist.Command += new CommandEventHandler (List_Action_Handler);
		HelpId="iis_view_host_header";
		h += m_hostheaderlist;
		SetHtml (h);
	}

	private void List_Action_Handler(object sender, CommandEventArgs e)
	{
		// The action column only defines Remove, so any other command is ignored.
		if (e.CommandName != "remove")
		{
			return;
		}

		// The argument is the row's HostHeaderInfo, which HostHeaderListData stores in the
		// "hhinfo" column.
		HostHeaderInfo info = (HostHeaderInfo) e.CommandArgument;
		try
		{
			EDictionary ed = EDictionary.Class2EDictionary (info);
			VSCBackend.RemoveHostHeader (ed);
		}
		catch (Exception ex)
		{
			string Msg = String.Format(_("MSGID_WVH_10341C59"),ex.Message);
			SetErrorMessage (Msg);
		}
		// The list is reloaded whether or not the removal threw.
		Response.Redirect ("list_hostheader.aspx");
	}
}
}
