using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.WVH;
using MinonexUILibrary;
using Minonex.Lib.UI.FormTable;


namespace Minonex.CP.ispadmin.reseller
{
	[SecRoleAccess(SecondaryLoginRole.ManageResellers)]
	public class removemsg : ResellerBasePage
	{
		private removemsgForm  m_removemsgForm;
		
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
			case "yes":
				ConnectionManager.CurrentProvEngine();
				try
				{
					// Delete the reseller.
					String id = this.ProvEngine.AsyncDeleteReseller(new OUKey((string)Globals.LoginLevelData["selectedReseller"]), false);
					string forceurl = string.Format("force_delete.aspx?resellerName={0}",
									HtmlUtil.UrlEncode(ResellerName));
					// The delete runs asynchronously; the status page gets the list page as the
					// next step and the force-delete page, with the encoded reseller name, as its
					// alternative.
					ISPAdminGlobals.RedirectToAsyncStatusPage(id, "list.aspx", forceurl);
				}
				catch(System.Threading.ThreadAbortException exception)
				{
					// Response.Redirect with end-response aborts the thread, so the abort is
					// passed on instead of being shown as a delete error.
					throw exception;
				}
				catch (Exception e1)
				{
					SDPException sdpe = e1 as SDPException;
					// A failure of this exception type sends the admin to force delete instead of
					// showing an error.
					if(sdpe != null && sdpe.ExcDetails.Type.EndsWith("CannotAccessServicesException"))
						// account has services, force delete
						Context.Response.Redirect("force_delete.aspx", false);
					else
						SetErrorMessage(_("MSGID_638"), e1);	// An error occurred while deleting the reseller.  Please contact Technical Support for assistance.
				}
				break;
			case "no":
				Response.Redirect(ReturnUrl.ToString(), false);
				break;
			default:
				break;
			}
		}


		protected override void RenderCanvas()
		{
			Html html = new Html();

			m_removemsgForm = new removemsgForm();
			HelpId = "removing_resellers";
			
			m_removemsgForm.Command += new CommandEventHandler(Form_Action_Handler);

			html += m_removemsgForm;
			SetHtml(html);
		}
	}
	
		
	public class removemsgForm : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			Title = _("MSGID_1145");

			Rows.Add(new SubtitleRow(_("MSGID_901")));					// Are you sure you want to remove this reseller?
			Rows.Add(new SubtitleRow(_("MSGID_1034")));	// This will remove all information for this reseller and their sites from the system.
			AddButton( "yes", _("MSGID_874"), true );	// Yes
			AddButton( "no",  _("MSGID_395") );			// No
		}
	}
}
