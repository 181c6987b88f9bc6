/*
 * Shows the details of one action-log entry. The entry id comes from the query string or, when it
 * is absent, from the selection remembered for the login. Actions of import users are drawn with
 * ActionLogCommonX instead of ActionLogCommon.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;
using Minonex.CP.common.widgets.actionlog;
using Microsoft.Web.UI.WebControls;

namespace Minonex.CP.ispadmin.logs 
{
public class actionlog_detail : ISPAdminPage
{
	protected int ActionID = -1;

	protected override void OnInit(EventArgs e)
	{
		ReadQueryString();
		base.OnInit (e);
	}		

	protected virtual void ReadQueryString()
	{
		// A valid actionID replaces the remembered selection; an unparsable one is rethrown as an
		// InternalErrorException.
		if (this.Request.QueryString["actionID"] != null)
		{
			try
			{
				int actionID = int.Parse(this.Request.QueryString["actionID"]);
				Globals.LoginLevelData["selectedactionid"] = actionID;
			}
			catch(Exception e)
			{
				throw new InternalErrorException(_("MSGID_355"),e);
			}
		}
		
		// Always read back from LoginLevelData, so a URL without actionID shows the previously
		// selected entry.
		ActionID = (int) Globals.LoginLevelData["selectedactionid"];
	}

	public override void RenderForm()
	{
		Html html = new Html();
		HelpId = "action_log_overview";

		ReadQueryString();
		if(ActionLogCommon.IsImportUser(ActionID))
		{		
			html += ActionLogCommonX.ActionDetailTable(ActionID);
			html += ActionLogCommonX.tmpfunction();
		}
		else
		{
			html += ActionLogCommon.ActionDetailTable(ActionID);
			html += ActionLogCommon.tmpfunction();
		}
		SetHtml(html);
	}
}
}
