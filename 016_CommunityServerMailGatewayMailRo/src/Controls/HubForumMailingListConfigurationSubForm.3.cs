/*
 * Admin sub-form for a hub forum's mailing list: a checkbox turns the mail gateway on, and a text
 * box holds the forum's address. The IDs of those controls and of a custom validator are set by
 * the page and kept in ViewState. AttachChildControls resolves them, and the other methods work
 * only with whichever controls were found. DataBind loads the stored list on the first request,
 * IsValid rejects addresses owned by another section, and ApplyChangesBeforeCommit writes the
 * forum and a rebuilt MailingList together.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;
using CommunityServer.Discussions.Components;

#region newline

using CommunityServer.Controls;

#endregion

namespace CommunityServer.MailGateway.MailRoom.Controls
{
	public class HubForumMailingListConfigurationSubForm : WrappedSubFormBase
	{
		internal System.Web.UI.WebControls.CheckBox _cbxEnableMailGateway;
		internal System.Web.UI.WebControls.TextBox _txtForumEmailAddress;
		internal System.Web.UI.WebControls.CustomValidator _valForumEmail;
		internal CommunityServer.Hubs.Components.Hub mailroom;

		public string EnableMailGatewayId
		{
			get
			{
				// An unset ID reads as an empty string rather than null.
				return ((this.ViewState[@"EnableMailGatewayId"] ?? string.Empty) as string);
			}
			set
			{
				this.ViewState[@"EnableMailGatewayId"] = value;
			}
		}

		public string ForumEmailAddressId
		{
			get
			{
				return ((this.ViewState[@"ForumEmailAddressId"] ?? string.Empty) as string);
			}
			set
			{
				this.ViewState[@"ForumEmailAddressId"] = value;
			}
		}

		public string ForumEmailValidatorId
		{
			get
			{
				return ((this.ViewState[@"ForumEmailValidatorId"] ?? string.Empty) as string);
			}
			set
			{
				this.ViewState[@"ForumEmailValidatorId"] = value;
			}
		}

		#region WrappedSubFormBase Members

		public override object DataSource
		{
			get
			{
				// The current hub is looked up only once and reused until DataSource is set again.
				if(this.mailroom == null)
				{
					this.mailroom = CommunityServer.Hubs.Controls.HubControlUtility.Instance().GetCurrentHub(this);
				}
				return this.mailroom;
			}
			set
			{
				// Only a Hub or null is accepted; anything else throws InvalidCastException.
				if(value is CommunityServer.Hubs.Components.Hub || value == null)
				{
					this.mailroom = (value as CommunityServer.Hubs.Components.Hub);
					return;
				}
				else
				{
					throw new System.InvalidCastException("DataSource expects the DataSource to be a CommunityServer.Hubs.Components.Hub object");
				}
			}
		}

		public override bool IsEnabled()
		{
			CommunityServer.Hubs.Components.Hub currentHub = this.DataSource as CommunityServer.Hubs.Components.Hub;
			// A missing hub, or a user without MANAGE_APPLICATION on it, hides the form outright.
			if(currentHub == null || !CommunityServer.Components.Permissions.ValidatePermissions(currentHub, CommunityServer.Hubs.Components.Permissions.MANAGE_APPLICATION, CommunityServer.Hubs.Controls.HubControlUtility.Instance().GetCurrentCSContext(this.Page).User))
			{
				return false;
			}
			// Otherwise visibility follows the site's EnableMailGateway setting.
			return CommunityServer.Controls.CSControlUtility.Instance().GetCurrentCSContext(this.Page).SiteSettings.EnableMailGateway;
		}

		protected override void AttachChildControls()
		{
			// FindControl may return nothing or another control type, and the as-casts then leave
			// these fields null.
			this._cbxEnableMailGateway = (CommunityServer.Hubs.Controls.HubControlUtility.Instance().FindControl(this, this.EnableMailGatewayId) as System.Web.UI.WebControls.CheckBox);
			this._txtForumEmailAddress = (CommunityServer.Hubs.Controls.HubControlUtility.Instance().FindControl(this, this.ForumEmailAddressId) as System.Web.UI.WebControls.TextBox);
			this._valForumEmail = (CommunityServer.Hubs.Controls.HubControlUtility.Instance().FindControl(this, this.ForumEmailValidatorId) as System.Web.UI.WebControls.CustomValidator);
		}

		public override void DataBind()
		{
			base.DataBind();
			CommunityServer.Hubs.Components.Hub currentHub = this.DataSource as CommunityServer.Hubs.Components.Hub;

			if (currentHub == null)
				return;

			// Skipped on postback so the submitted values are not overwritten by stored ones.
			if (!this.Page.IsPostBack)
			{
				Forum forum = currentHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;

				if (forum == null)
					return;

				// The list is looked up by the forum's SectionID; a forum with none shows an
				// unchecked box and leaves the address text as it was.
				CommunityServer.MailGateway.MailRoom.MailingList list = MailingLists.GetMailingList(forum.SectionID);

				if (this._cbxEnableMailGateway != null)
					this._cbxEnableMailGateway.Checked = list != null && list.IsMailingList;

				if (this._txtForumEmailAddress != null && list != null)
					this._txtForumEmailAddress.Text = list.EmailAddress;
			}
		}

		public override bool IsValid()
		{
			// Without an address box there is nothing to check, so the form counts as valid.
			if (this._txtForumEmailAddress == null)
				return true;

			CommunityServer.Hubs.Components.Hub currentHub = this.DataSource as CommunityServer.Hubs.Components.Hub;
			Forum forum = null;

			if (currentHub != null)
				forum = currentHub.GetSubApplicationContainer(ApplicationType.Forum, false) as Forum;

			if (forum != null)
			{
				CommunityServer.MailGateway.MailRoom.MailingList list = MailingLists.GetMailingList(this._txtForumEmailAddress.Text.Trim());

				// If the typed address belongs to a list with SectionID 7 while this forum's is 5,
				// the validator is flagged and false is returned.
				if (list != null && list.SectionID != forum.SectionID)
				{
					if (this._valForumEmail != null)
						this._valForumEmail.IsValid = false;

					return false;
				}
			}

			return true;
		}

		public override void ApplyChangesBeforeCommit(object activeObject)
		{
			CommunityServer.Hubs.Components.Hub currentHub = activeObject as CommunityServer.Hubs.Components.Hub;

			if (currentHub == null)
				return;

			// Changes are written only when the checkbox was found and PackagesConfiguration says
			// 'mailgateway' is not installed.
			if (this._cbxEnableMailGateway != null && !CommunityServer.Configuration.PackagesConfiguration.IsPackageInstalled("mailgateway"))
			{
				Forum forum = currentHub.GetSubApplicationContainer(CommunityServer.Components.ApplicationType.Forum, false) as Forum;

				if (forum != null)
				{
					// Keeps the forum's current name under the 'old_name' attribute before
					// updating.
					forum.SetExtendedAttribute("old_name", forum.Name);

					// A new MailingList is built from the forum's fields and the form values
					// rather than loaded, so its name and IDs always come from the forum.
					MailingList list = new MailingList();
					list.Name = forum.Name;
					list.SectionID = forum.SectionID;
					list.EmailAddress = this._txtForumEmailAddress.Text.Trim();
					list.IsMailingList = this._cbxEnableMailGateway.Checked;
					list.SettingsID = forum.SettingsID;
					list.ApplicationType = CommunityServer.Components.ApplicationType.Forum;

					// Both saves happen only if the address still passes IsValid.
					if (this.IsValid())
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
