/*
 * A page for adding a subdomain to the working site. RenderForm builds the form for the current
 * site's name and wires its commands. On "add", the handler reads the form into a SubDomainInfo,
 * converts it to an EDictionary and passes it to VSCBackend.CreateSubDomain, then returns to
 * list_subdomain.aspx, as "cancel" does.
 */
using System;
using System.Web.UI.WebControls;
using Minonex.WVH.Service.frontend;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.WVH;


namespace Minonex.Services.w3svc
{
	public class create_subdomain : W3svcOrgAdminPage
	{
		private SubDomainInfoForm m_createsubdomain;

		public override void RenderForm()
		{
			Html html = new Html();
			SiteInfo webSite	= Minonex.CP.Lib.Globals.WorkingSiteInfo();
			m_createsubdomain = new SubDomainInfoForm(webSite.Site.Name);
			m_createsubdomain.Title = _("MSGID_WVH_40BA175");
			m_createsubdomain.Mode = FormTableMode.Add;
			this.HelpId = "iis_add_subdomain";
			m_createsubdomain.Command += new CommandEventHandler(this.Form_Action_Handler);
			html += m_createsubdomain;
			SetHtml(html);
		}
		#region Event Handlers
		/// <summary>
		/// Handle cancel and add button events.
		/// </summary>
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel":
					Response.Redirect("list_subdomain.aspx");
					break;

				case "add":
					if (this.Page.IsValid) 
					{
						try
						{
							SubDomainInfo subDomainInfo = m_createsubdomain.GetData();
							EDictionary   ed			= EDictionary.Class2EDictionary(subDomainInfo);
							VSCBackend.CreateSubDomain(ed);
							// Passing false leaves the response running, so the redirect raises no
							// ThreadAbortException for the catch below to report as a failure.
							Response.Redirect("list_subdomain.aspx",false);
						} 
						catch (Exception ae) 
						{							
							// On any failure the user stays on the form, which shows the message
							// together with the exception.
							this.SetErrorMessage(_("MSGID_WVH_183FBB09"),ae);
						}
					}
					break;
			}
		}
		#endregion Event Handlers
	}
}
