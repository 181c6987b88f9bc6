/*
 * Sub-form on a hub's admin pages for the forum's mailing-list settings: enabling the mail
 * gateway, and the address mail is received at. Control IDs arrive through ViewState-backed
 * properties, and AttachChildControls binds them to fields that may stay null. DataBind shows the
 * stored list once per page load, and IsValid guards against an address claimed by another forum.
 * ApplyChangesBeforeCommit saves the forum and the list only when the address is valid.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;
using CommunityServer.Discussions.Components;

#region newline

using CommunityServer.Controls;

#endregion

namespace CommunityServer.MailGateway.MailRoom.Controls
{
	public class HubForumMailingListConfigurationSubForm : WrappedSubFormBase
	{
		internal CheckBox _cbxEnableMailGateway;
		internal TextBox _txtForumEmailAddress;
		internal CustomValidator _valForumEmail;
		internal Hub mailroom;

		public string EnableMailGatewayId
		{
			get
			{
				// Yields an empty string if no ID has been stored.
				return (ViewState[@"EnableMailGatewayId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState[@"EnableMailGatewayId"] = value;
			}
		}

		public string ForumEmailAddressId
		{
			get
			{
				return (ViewState[@"ForumEmailAddressId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState[@"ForumEmailAddressId"] = value;
			}
		}

		public string ForumEmailValidatorId
		{
			get
			{
				return (ViewState[@"ForumEmailValidatorId"] ?? string.Empty) as string;
			}
			set
			{
				ViewState[@"ForumEmailValidatorId"] = value;
			}
		}

		#region WrappedSubFormBase Members

		public override object DataSource
		{
			get
			{
				// Looked up from the current page on first use and cached in the field.
				if(mailroom == null)
					mailroom = HubControlUtility.Instance().GetCurrentHub(this);

				return mailroom;
			}
			set
			{
				if (value is Hub || value == null)
				{
					mailroom = value as Hub;
					return;
				}
				throw new System.InvalidCastException("DataSource expects the DataSource to be a CommunityServer.Setup.Components.MailRoom object");
			}
		}

		public override bool IsEnabled()
		{
			// Requires a hub, Permission.ManageApplicationSettings_Access on it for the current
			// user, and the site's EnableMailGateway setting.
			Hub currentHub = DataSource as Hub;

			//Check for the permissions for manage_applications for the classification hub.
			if (currentHub == null || !CommunityServer.Components.Permissions.ValidatePermissions(currentHub, Permission.ManageApplicationSettings_Access, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
				return false;

			//Check for the sitesettings enablemailgateway is false, don't show the form
			if (!CSControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.EnableMailGateway)
				return false;

			return true;
		}

		protected override void AttachChildControls()
		{
			// Controls not found by ID leave their field null.
			_cbxEnableMailGateway = HubControlUtility.Instance().FindControl(this, EnableMailGatewayId) as CheckBox;
			_txtForumEmailAddress = HubControlUtility.Instance().FindControl(this, ForumEmailAddressId) as TextBox;
			_valForumEmail = HubControlUtility.Instance().FindControl(this, ForumEmailValidatorId) as CustomValidator;
		}

		public override void DataBind()
		{
			base.DataBind();
			Hub currentHub = DataSource as Hub;

			if (currentHub == null)
				return;

			// Only the first load fills the controls; a postback keeps the user's input.
			if (!Page.IsPostBack)
			{
				Forum forum = currentHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;

				if (forum == null)
					return;

				MailingList list = MailingLists.GetMailingList(forum.SectionID);

				if (_cbxEnableMailGateway != null)
					_cbxEnableMailGateway.Checked = list != null && list.IsMailingList;

				if (_txtForumEmailAddress != null && list != null)
					_txtForumEmailAddress.Text = list.EmailAddress;
			}
		}

		public override bool IsValid()
		{
			if (_txtForumEmailAddress == null)
				return true;

			Hub currentHub = DataSource as Hub;
			Forum forum = null;

			if (currentHub != null)
				forum = currentHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;

			if (forum != null)
			{
				// An address that maps to another forum's section is rejected and the validator is
				// marked; an unknown address passes.
				MailingList list = MailingLists.GetMailingList(_txtForumEmailAddress.Text.Trim());

				if (list != null && list.SectionID != forum.SectionID)
				{
					if (_valForumEmail != null) _valForumEmail.IsValid = false;

					return false;
				}
			}

			return true;
		}

		public override void ApplyChangesBeforeCommit(object activeObject)
		{
			Hub currentHub = activeObject as Hub;

			if (currentHub == null)
				return;

			// Runs only when the checkbox exists and the 'mailgateway' package is reported as not
			// installed.
			if (_cbxEnableMailGateway != null && !CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled("mailgateway"))
			{
				Forum forum = currentHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;

				if (forum != null)
				{
					// The current name is copied to 'old_name' before the forum is saved.
					forum.SetExtendedAttribute("old_name", forum.Name);

					MailingList list = new MailingList();
					list.Name = forum.Name;
					list.SectionID = forum.SectionID;
					list.EmailAddress = _txtForumEmailAddress.Text.Trim();
					list.IsMailingList = _cbxEnableMailGateway.Checked;
					list.SettingsID = forum.SettingsID;
					list.ApplicationType = ApplicationType.Forum;

					// Validation is repeated so an address taken by another section blocks both
					// updates.
					if (IsValid())
					{
						Forums.Update(forum);
						MailingLists.UpdateMailingList(list);
					}
				}
			}
		}

		#endregion
	}
}
