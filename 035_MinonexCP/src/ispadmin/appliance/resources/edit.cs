/*
 * Page for editing a resource's service quotas. RenderForm installs the overview toolbar and calls
 * RenderCanvas. RenderCanvas builds a quota table bound to ResourceDetails, plus Submit and Cancel
 * buttons. Submit runs UpdateServerResources, which sends the resource data and the quota read
 * back from that same table to the provisioning engine, then returns to overview.aspx.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI;
using Minonex.CP.ispadmin.rm;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

namespace Minonex.CP.ispadmin.appliance.resources
{
	public class edit : ResourceBasePage
	{
		/// <summary>
		/// Assigned in RenderCanvas. UpdateServerResources reads the quota from it, so the table
		/// must be built before the Submit command is handled.
		/// </summary>
		protected EditResourceServiceQuotaTable _quotaTable;
		public override void RenderForm() 
		{
			ResourceOverviewSingularToolbar overviewSingularToolbar =
				new ResourceOverviewSingularToolbar();
			SetDiveInToolbar(overviewSingularToolbar);
		
			Html html = new Html();
			RenderCanvas(ref html);		
		
			SetHtml(html);
		}
		
		protected override void RenderCanvas(ref Html html)
		{
			_quotaTable = new EditResourceServiceQuotaTable();
			_quotaTable.Resource = ResourceDetails;
			html += _quotaTable;
			html += HtmlUtil.Br();
		
			Panel ButtonPanel = new Panel();
			ButtonPanel.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
			
			Button Submit = new Button();
			Submit.Text = _("MSGID_920");
			Submit.CssClass = "button";
			Submit.Command += new CommandEventHandler(UpdateServerResources);
			ButtonPanel.Controls.Add(Submit);
			ButtonPanel.Controls.Add(HtmlUtil.nbsp());
			
			Minonex.Lib.UI.Controls.ButtonLink Cancel = new Minonex.Lib.UI.Controls.ButtonLink();
			Cancel.ID = "cancel";
			Cancel.Text = _("MSGID_395");
			Cancel.CssClass = "button";
			Cancel.NavigateUrl = "overview.aspx";
			// Cancel does not trigger validation, so leaving the page works even with invalid
			// quota input.
			Cancel.CausesValidation = false;
			ButtonPanel.Controls.Add(Cancel);
			
			HelpId = "appliance_edit_resource_limits";
		
			html += ButtonPanel;
		}
 
		
		protected void UpdateServerResources(Object sender,CommandEventArgs e) 
		{
			try 
			{
				IProvEngineConn ipeconn = ConnectionManager.CurrentProvEngine();
				ResourceData resData = ResourceDetails.Resource;
				
				((IProvEngine) ipeconn).UpdateResource(resData,_quotaTable.getQuota());
				// Reached only if UpdateResource succeeds. Passing false lets the request keep
				// running instead of ending the response at once.
				Response.Redirect("overview.aspx", false);
			} 
			catch (Exception ex) 
			{
				// On any failure the user stays on this page and sees the error message.
				SetErrorMessage(new ErrorHandler(Severity.Error, _("MSGID_1090"), ex).getMessage());
			}
		}
	}
}
