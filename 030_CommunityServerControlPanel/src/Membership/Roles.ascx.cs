/*
 * Control-panel page listing roles one page at a time, with the page size taken from the "ps"
 * query value and a matching drop-down. Bind loads all roles, cuts out the current page's range
 * and binds it. Changing the size redirects with tab and ps, and deleting a non-built-in role
 * rebinds. Built-in roles keep their delete button disabled and are also rejected by the delete
 * command.
 */
using System;
using System.Collections;
using System.IO;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.ControlPanel.Components;
using CommunityServer.ControlPanel.UI;
using CommunityServer.ControlPanel.Controls;
using ResourceButton = CommunityServer.ControlPanel.Controls.ResourceButton;

namespace CommunityServer.ControlPanel.Membership
{
	public class Roles : BaseMembershipPage
	{
		protected System.Web.UI.WebControls.DropDownList PageList;
		protected System.Web.UI.WebControls.Repeater RolesRepeater;
		protected Pager csPager;
		protected ModalButton AddRole;
		
		/// <summary>
		/// Total roles as of the last Bind.
		/// </summary>
		private int recordCount;
		
		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			
			PageList.SelectedIndexChanged += new EventHandler(PageList_SelectedIndexChanged);
			RolesRepeater.ItemDataBound += new System.Web.UI.WebControls.RepeaterItemEventHandler(RolesRepeater_ItemDataBound);
			RolesRepeater.ItemCommand += new System.Web.UI.WebControls.RepeaterCommandEventHandler(RolesRepeater_ItemCommand);
			
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			JavaScript.RegisterRefresh(this);
			if( !Page.IsPostBack )
			{
				Bind();
			}
		}

		private void Bind()
		{
			CSContext csContext = CSContext.Current;
			
			AddRole.Url = SiteUrls.Instance().ControlPanelRoleAdd;
			
			// Defaults to 10; a value with no matching item leaves the list's existing selection,
			// which then sets the pager size.
			int pageSize = csContext.GetIntFromQueryString("ps", 10);
			System.Web.UI.WebControls.ListItem li = PageList.Items.FindByValue(pageSize.ToString());
			if(li != null) 
				li.Selected = true;

			ArrayList arrayRoles = CommunityServer.Components.Roles.GetRoles(false, false);
			
			// int.Parse throws if the selected value is not a number.
			csPager.PageSize = int.Parse( PageList.SelectedValue );
			csPager.PageIndex = csContext.PageIndex;
			
			recordCount = arrayRoles.Count;
			csPager.TotalRecords = recordCount;
			
			ArrayList arrayRolesSubset = arrayRoles;
			// E.g. PageSize 10, PageIndex 2 and 25 roles give start 20 and 5 remaining, so
			// GetRange(20, 5). When the start is at or past the count, the whole list stays bound.
			if( (csPager.PageSize * csPager.PageIndex) < recordCount )
			{
				int subsetSize = csPager.PageSize;
                if (subsetSize > recordCount - (csPager.PageSize * csPager.PageIndex))
					subsetSize = recordCount - (csPager.PageSize * csPager.PageIndex);
				arrayRolesSubset = arrayRoles.GetRange( (csPager.PageSize * csPager.PageIndex), subsetSize );
			}

			RolesRepeater.DataSource = arrayRolesSubset;
			RolesRepeater.DataBind();
		}
		
		private void RolesRepeater_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType != System.Web.UI.WebControls.ListItemType.AlternatingItem && e.Item.ItemType != System.Web.UI.WebControls.ListItemType.Item)
				return;
			
			ResourceButton deleteButton = (e.Item.FindControl("DeleteButton") as ResourceButton);
			Role role = e.Item.DataItem as Role;
			
			if (deleteButton == null)
				return;
			
			deleteButton.Enabled = !CommunityServer.Components.Roles.IsBuiltInRole(role.Name);
		}
		
		private void RolesRepeater_ItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e)
		{
			if (e.CommandName != "Delete")
				return;
			
			// new Guid throws a FormatException when the argument is not a GUID.
			System.Guid roleId = new Guid(e.CommandArgument.ToString());
			CommunityServer.Components.Role role = CommunityServer.Components.Roles.GetRole(roleId, true, false);
			
			// Built-in roles are checked again here, not only through the disabled button.
			if (role != null && !CommunityServer.Components.Roles.IsBuiltInRole(role.Name))
			{
				CommunityServer.Components.Roles.DeleteRole(role);
				Bind();
			}
		}

		private void PageList_SelectedIndexChanged(object sender, EventArgs e)
		{
			string newUrl = "{0}?tab={1}&ps={2}";
			// Keeps the current tab and the new size in the query; Bind reads ps on the next load.
			newUrl = String.Format(newUrl, Request.Path, Request.QueryString["tab"], PageList.SelectedValue);
			
			Response.Redirect(newUrl);
		}

	}
}
