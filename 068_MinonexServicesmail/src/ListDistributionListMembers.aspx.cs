/*
 * Shows the members of one distribution list and lets an administrator add or remove them. The
 * list name arrives in the query string and is kept in view state. It is passed to the member data
 * source and to every backend add or delete call. RenderForm builds a member grid above an add
 * form. Removing a row goes through DistributionListMember_Action_Handler, and adding goes through
 * Add_DistributionListMember. Both then redirect back to this page with the same list name, so the
 * grid is read again from the backend.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI.I18N;

namespace Minonex.Services.mail
{
	/// <summary>
	///		Summary description for ListDistributionListMembers.
	/// </summary>
	public class ListDistributionListMembers : mailsvcOrgAdminPage
	{
		private DistributionListMemberForm m_Form;
		/// <summary>
		/// Copies the list name from the request into view state only when it is present, so
		/// postbacks that lack the parameter keep the earlier value.
		/// </summary>
		protected override void ReadQueryString()
		{
			base.ReadQueryString();
			if (Request["selectedDistributionList"] != null)
				distributionList = (string)Request["selectedDistributionList"];
		}
     
		/// <summary>
		/// Backed by ViewState, so the value survives postbacks of this page. It is null until a
		/// request supplies the parameter.
		/// </summary>
		protected string distributionList
		{
			get { return ViewState["selectedDistributionList"] as string; }
			set { ViewState["selectedDistributionList"] = value; }
		}

		private void Add_DistributionListMember(object sender, CommandEventArgs e)
		{
			switch(e.CommandName) {
				case "add":
					if (!Page.IsValid) {
						return;
					}
					try {
						VSCBackend.AddDistributionListMember (distributionList, m_Form.GetDistributionListMember());
						// Reloads this page for the same list, so the grid is rebuilt from the
						// backend and includes the new member.
						Response.Redirect(string.Format("ListDistributionListMembers.aspx?selectedDistributionList={0}", distributionList), false);
					} catch (Exception ex) {
						SetErrorMessage (String.Format (_("MSGID_WVH_383477D6"), Helper.GetLocalizedMessage (ex)));
					}
					break;
				case "cancel":
					Response.Redirect ("ListDistributionLists.aspx", false);
					break;
			}
		}

		public override void RenderForm ()
		{
			Html html = new Html ();
			DistributionListMemberList distributionlistmemberList = new DistributionListMemberList ();
			distributionlistmemberList.Command += new CommandEventHandler (DistributionListMember_Action_Handler);
			distributionlistmemberList.DataSource = new DistributionListMemberListData (VSCBackend, distributionList);
			html += distributionlistmemberList;
			html += HtmlUtil.Br();

			m_Form = new DistributionListMemberForm ();
			m_Form.Title = _("MSGID_MAIL_2ED130B1");
			m_Form.Mode = FormTable.FormTableMode.Add;
			m_Form.Command += new CommandEventHandler (Add_DistributionListMember);
			HelpId = "wvh_Adding_a_new_distribution_list_member"; 
			html += m_Form;

			SetHtml (html);
		}

		private void DistributionListMember_Action_Handler(object sender, CommandEventArgs arg)
		{
			if (arg.CommandName == "remove") {
				string distributionlistmembername = arg.CommandArgument.ToString ();
				try {
					VSCBackend.DeleteDistributionListMember (distributionList, (string)arg.CommandArgument);
				} catch (Exception ex) {
					string strErrorMsg = String.Format
						(_("MSGID_MAIL_38FE90AB"), Helper.GetLocalizedMessage (ex));
					SetErrorMessage (strErrorMsg);
				}
				// Redirects back to the same list whether or not the delete succeeded.
				Response.Redirect(string.Format("ListDistributionListMembers.aspx?selectedDistributionList={0}", distributionList), false);
			}
		}
	}

	class DistributionListMemberList : Fliplist 
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ID = "distrubutionlistmemberlist";
			Title = _("MSGID_MAIL_21F1B48D");
			ShowAlwaysAllItems = true;
			AddColumn ("DistributionListMember", _("MSGID_MAIL_2B636B2F"), true, false, false);
			// The actions column keys on the DistributionListMember column, and its delete command
			// is routed through ParentCommandHandler to the page. There the handler uses the
			// CommandArgument as the member address.
			ActionsColumn actionCol = new ActionsColumn ("DistributionListMember");
			actionCol.Actions = Minonex.Lib.UI.Fliplist.Action.DELETE;
			actionCol.Command += new CommandEventHandler (this.ParentCommandHandler);
			AddColumn (actionCol);
		}	
	}

	/// <summary>
	/// Adapts the backend member array for a Fliplist: one string column and one row per member, in
	/// the order the backend returns them. An empty array yields an empty view.
	/// </summary>
	class DistributionListMemberListData : Minonex.Lib.DataSource
	{
		mailVSCBackend _backend;
		string _distributionList;
    
		public DistributionListMemberListData (mailVSCBackend backend, string distributionList)
		{
			_backend = backend;
			_distributionList = distributionList;
		}
    
		protected override DataView GetData ()
		{
			DistributionListMember [] distributionlistmembers = _backend.GetDistributionListMemberList (_distributionList);

			DataTable DataTable = new DataTable ("Fliplist Data Table");
			DataTable.Columns.Add(new DataColumn("DistributionListMember", typeof(string)));

			for (int i = 0; i < distributionlistmembers.Length; i++) {
				DataRow DataRow = DataTable.NewRow();

				DataRow["DistributionListMember"] = distributionlistmembers[i].DistributionListMemberAddress;

				DataTable.Rows.Add(DataRow);
			}
			
			return DataTable.DefaultView;
		}
	}
}
