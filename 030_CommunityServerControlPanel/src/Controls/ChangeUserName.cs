/*
 * Lets an administrator or membership administrator rename the user whose ID is given in the
 * UserID query string. The constructor loads that user only for such callers. AttachChildControls
 * then fills and wires the template's controls. ChangeUserName_Click checks the desired name
 * against the site's length and pattern settings before calling Users.RenameUser. On success it
 * closes the modal or leaves the secure connection; on failure it shows a status message keyed by
 * LookupResourceForStatus.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.ControlPanel.Controls
{
	public class ChangeUserName : SecureTemplatedWebControl
	{
		private User user;
		private bool isModal = false;

		protected StatusMessage message;
		protected IText currentUserName;
		protected TextBox desiredUserName;
		protected CheckBox ignoreDisallowedNames;
		protected IButton changeUserNameButton;

		private CSContext csContext = CSContext.Current;

		/// <summary>
		/// A missing or non-positive UserID, or a caller who is neither kind of administrator,
		/// leaves user null, and both later stages then return early.
		/// </summary>
		public ChangeUserName() : base()
		{
			if(csContext.GetIntFromQueryString("UserID",-1)<=0)
				return;

			if(csContext.User.IsAdministrator || csContext.User.IsMembershipAdministrator)
				user = Users.GetUser(csContext.GetIntFromQueryString("UserID",-1), false);
		}

		protected override void AttachChildControls()
		{
			if(user == null)
				return;

			message = FindControl("StatusMessage") as StatusMessage;
			currentUserName = this.FindText("CurrentUserName");

			if(currentUserName != null)
				currentUserName.Text = user.Username;
			
			desiredUserName = FindControl("DesiredUserName") as TextBox;
			
			ignoreDisallowedNames = FindControl("IgnoreDisallowedNames") as CheckBox;
			if (ignoreDisallowedNames != null)
				ignoreDisallowedNames.Text = ResourceManager.GetString("ChangeUserName_IgnoreDisallowedNames");

			changeUserNameButton = this.FindButton("ChangeUserNameButton");

			if(changeUserNameButton != null)
			{
				changeUserNameButton.Text = ResourceManager.GetString("ChangeUserName_Button");
				changeUserNameButton.Visible = true;
				changeUserNameButton.Click += new EventHandler(ChangeUserName_Click);
			}
			// The account named exactly Anonymous cannot be renamed, so the input, checkbox and
			// button are switched off and an explanatory message is shown instead.
			if (user.Username == "Anonymous")
			{
				message.Visible = true;
				message.Success = false;
				message.ResourceName = "ChangeUserName_AnonymousUser";
				
				desiredUserName.Enabled = false;
				ignoreDisallowedNames.Enabled = false;

				changeUserNameButton.Visible = false;
			}
		}

		protected void ChangeUserName_Click(object sender, EventArgs e)
		{
			if(!Page.IsValid)
				return;

			if(user == null)
				return;

			// Starts as Failed, so a name rejected by the length or pattern checks below reports
			// the unknown-failure message.
			RenameUserStatus result = RenameUserStatus.Failed;
			string desired = String.Empty;
			if(desiredUserName != null)
				desired = desiredUserName.Text.Trim();

			bool doNotCheckDisallowedNames = false;
			if(ignoreDisallowedNames != null)
				doNotCheckDisallowedNames = ignoreDisallowedNames.Checked;

			// Bounds are inclusive and apply to the trimmed text: with a minimum of 3 and a
			// maximum of 20, input " bob " becomes "bob", length 3, and passes.
			if(desired.Length >= csContext.SiteSettings.UsernameMinLength && desired.Length <= csContext.SiteSettings.UsernameMaxLength)
			{
				// Any match anywhere in the name counts, so the configured pattern's own anchors
				// decide whether the whole name must conform.
				Regex regex = new Regex(csContext.SiteSettings.UsernameRegex);
				if (regex.Matches(desired).Count > 0)
				{
					result = Users.RenameUser(user, desired, doNotCheckDisallowedNames);
				}
			}

			if(result == RenameUserStatus.Success)
			{
				if(isModal)
					Modal.ClosePage(this.Page);
				else
				{
					string returnUrl = csContext.ReturnUrl;

					if(Globals.IsNullorEmpty(returnUrl))
						returnUrl = Globals.GetSiteUrls().CleanUserEditProfile;

					LeaveSecureConnection(returnUrl);
				}
			}
			else
			{
				if(message != null)
				{
					message.Visible = true;
					message.Success = (result == RenameUserStatus.Success);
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
		/// Maps each rename outcome to a resource key; any status not listed, including Failed,
		/// falls to the unknown-failure key.
		/// </summary>
		private string LookupResourceForStatus(RenameUserStatus status)
		{
			switch(status)
			{
				case RenameUserStatus.Success:
					return "ChangeUserName_Success";

				case RenameUserStatus.DisallowedUserName:
					return "ChangeUserName_DisallowedUserName";

				case RenameUserStatus.UserWithSameNameExists:
					return "ChangeUserName_DuplicateUserName";

				default:
					return "ChangeUserName_UnknownFailure";
			}

		}
	}

}
