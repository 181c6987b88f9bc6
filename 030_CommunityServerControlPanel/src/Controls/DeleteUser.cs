/*
 * Lets an administrator or membership administrator delete the user named by the UserID query
 * string. The constructor fetches that user only for permitted callers. AttachChildControls labels
 * the template's controls and hooks the button. DeleteUser_Click then calls one of two
 * Users.DeleteUser overloads, depending on the anonymous checkbox. A successful delete closes the
 * modal or redirects; any other result shows a status message.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class DeleteUser : SecureTemplatedWebControl
	{
		private User userToDelete;
		private bool isModal = false;

		protected StatusMessage message;
		protected IText deleteUserName;
		protected TextBox reassignUserName;
		protected CheckBox assignToAnonymous;
		protected CheckBox assignToUser;
		protected IButton deleteUserButton;

		private CSContext csContext = CSContext.Current;

		/// <summary>
		/// A missing or non-positive UserID, or an unprivileged caller, leaves userToDelete null,
		/// which makes AttachChildControls and the click handler do nothing.
		/// </summary>
		public DeleteUser() : base()
		{
			if(csContext.GetIntFromQueryString("UserID",-1) <= 0)
				return;

			if(csContext.User.IsAdministrator || csContext.User.IsMembershipAdministrator)
				userToDelete = Users.GetUser(csContext.GetIntFromQueryString("UserID",-1), false);
		}

		protected override void AttachChildControls()
		{
			if(userToDelete == null)
				return;

			message = FindControl("StatusMessage") as StatusMessage;
			deleteUserName = this.FindText("DeleteUserName");

			if(deleteUserName != null)
				deleteUserName.Text = userToDelete.Username;
			
			reassignUserName = FindControl("ReassignUserName") as TextBox;
			
			assignToUser = FindControl("AssignToUser") as CheckBox;
			if (assignToUser != null)
				assignToUser.Text = ResourceManager.GetString("DeleteUser_AssignToUser");

			assignToAnonymous = FindControl("AssignToAnonymous") as CheckBox;
			if (assignToAnonymous != null)
				assignToAnonymous.Text = ResourceManager.GetString("DeleteUser_AssignToAnonymous");

			deleteUserButton = this.FindButton("DeleteUserButton");

			if(deleteUserButton != null)
			{
				deleteUserButton.Text = ResourceManager.GetString("DeleteUser_Button");
				deleteUserButton.Visible = true;
				deleteUserButton.Click += new EventHandler(DeleteUser_Click);
			}

			// The account named exactly Anonymous cannot be deleted, so every input and the button
			// are disabled and a message explains why.
			if (userToDelete.Username == "Anonymous")
			{
				message.Visible = true;
				message.Success = false;
				message.ResourceName = "DeleteUser_AnonymousUser";
				
				assignToUser.Enabled = false;
				assignToAnonymous.Enabled = false;
				reassignUserName.Enabled = false;

				deleteUserButton.Visible = false;
			}
		}

		protected void DeleteUser_Click(object sender, EventArgs e)
		{
			if(!Page.IsValid)
				return;

			if(userToDelete == null)
				return;

			DeleteUserStatus result = DeleteUserStatus.Failed;
			string reassignUsername = String.Empty;
			if(reassignUserName != null)
				reassignUsername = reassignUserName.Text.Trim();
			
			bool reassignToAnonymous = false;
			if(assignToAnonymous != null)
				reassignToAnonymous = assignToAnonymous.Checked;

			// When the anonymous box is ticked the single-argument overload runs. Otherwise the
			// typed name is passed, even if empty, and the AssignToUser checkbox's state is never
			// read.
			if(reassignToAnonymous)
				result = Users.DeleteUser(userToDelete);
			else
				result = Users.DeleteUser(userToDelete, reassignUsername);

			if(result == DeleteUserStatus.Success)
			{
				if(isModal)
					Modal.ClosePage(this.Page);
				else
				{
					string returnUrl = csContext.ReturnUrl;

					if(Globals.IsNullorEmpty(returnUrl))
						returnUrl = Globals.GetSiteUrls().ControlPanelMembershipHome;

					LeaveSecureConnection(returnUrl);
				}
			}
			else
			{
				if(message != null)
				{
					message.Visible = true;
					message.Success = (result == DeleteUserStatus.Success);
					message.ResourceName = LookupResourceForStatus(result);
				}
			}
		}

		public bool IsModal
		{
			get { return isModal; }
			set { isModal = value; }
		}

		/// <summary>
		/// Any status other than the two listed, including Failed, maps to the unknown-failure
		/// resource key.
		/// </summary>
		private string LookupResourceForStatus(DeleteUserStatus status)
		{
			switch(status)
			{
				case DeleteUserStatus.Success:
					return "DeleteUser_Success";

				case DeleteUserStatus.InvalidReassignUserName:
					return "DeleteUser_InvalidReassignUserName";

				default:
					return "DeleteUser_UnknownFailure";
			}
		}
	}

}
