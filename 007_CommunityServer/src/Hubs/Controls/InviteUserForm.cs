/*
 * Sends section invitations by email for a hub. AttachChildControls binds the required submit
 * button and email box, plus an optional message box and membership-type list. DataBind hides the
 * form when the Ldap package is configured or when the user cannot manage hub members. The click
 * handler creates one UserInvitation per address and passes each through the sub-forms before and
 * after UserInvitations.Create. SuccessActions run once, after the loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Hubs.Controls
{
	#region InviteUserForm

	public class InviteUserForm : WrappedFormBase
	{
		#region Private
		private DropDownList SectionMembershipTypeDropDownList;
		private TextBox EmailAddressTextBox;
		private TextBox MessageTextBox;
		private IButton SubmitButton;
		private Actions _successActions;
		private Hub _hub;

		/// <summary>
		/// Defines the actions to take when the section member is deleted successfully
		/// </summary>
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Browsable(false)]
		[Description("Defines the actions to take when the section member is deleted successfully")]
		public virtual Actions SuccessActions
		{
			get { return _successActions; }
			set
			{
				// unattach the old one (if available)
				if (_successActions != null)
				{
					this.Controls.Remove(_successActions);
				}

				// store the value
				_successActions = value;

				// attach the new one (if available)
				if (_successActions != null)
				{
					this.Controls.Add(_successActions);
				}
			}
		}
		
		/// <summary>
		/// A string of comma separated field ids to be added to this form
		/// </summary>
		public string SubFormIds
		{
			// The value is stored in the base class's InternalSubFormIds, which the form uses to
			// find the sub-forms it runs around each commit.
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}

		/// <summary>
		/// The id of your EmailAddressTextBoxId
		/// </summary>
		public string EmailAddressTextBoxId
		{
			get { return (ViewState["EmailAddressTextBoxId"] as string) ?? string.Empty; }
			set { ViewState["EmailAddressTextBoxId"] = value; }
		}

		public string SectionMembershipTypeDropDownListId
		{
			get { return (ViewState["SectionMembershipTypeDropDownListId"] as string) ?? string.Empty; }
			set { ViewState["SectionMembershipTypeDropDownListId"] = value; }
		}
		
		public string MessageTextBoxId
		{
			get { return (ViewState["MessageTextBoxId"] as string) ?? string.Empty; }
			set { ViewState["MessageTextBoxId"] = value; }
		}

		/// <summary>
		/// The id of a valid IButton control. 
		/// </summary>      
		public string SubmitButtonId
		{
			get { return (ViewState["SubmitButtonId"] as string) ?? string.Empty; }
			set { ViewState["SubmitButtonId"] = value; }
		}

		#endregion

		/// <summary>
		/// The hub that the data source should be set to
		/// </summary>
		public override object DataSource
		{
			// The first read falls back to the current hub and caches it. The setter rejects
			// anything that is not a Hub, null included, with InvalidCastException.
			get
			{
				if (_hub == null)
				{
					_hub = HubControlUtility.Instance().GetCurrentHub(this);
				}

				return _hub;
			}
			set
			{
				if (value is Hub)
					_hub = value as Hub;
				else
					throw new InvalidCastException("DataSource must be a valid Hub object");
			}
		}


		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				this.Controls.Add(SuccessActions);
			}


			base.AddPropertyControls();
		}


		protected override void AttachChildControls()
		{
			SubmitButton = HubControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			EmailAddressTextBox = HubControlUtility.Instance().FindControl(this, EmailAddressTextBoxId) as TextBox;
			MessageTextBox = HubControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;

			SectionMembershipTypeDropDownList = HubControlUtility.Instance().FindControl(this, SectionMembershipTypeDropDownListId) as DropDownList;


			// Only the submit button and email box are checked. The message box and membership
			// list may be absent.
			if (SubmitButton == null || EmailAddressTextBox == null)
			{
				throw new InvalidOperationException("SubmitButtonId and EmailAddressTextBoxId must reference a valid controls to render an EditMemberForm");
			}

			SubmitButton.Click += new EventHandler(SubmitButton_Click);

			if (SectionMembershipTypeDropDownList != null)
			{
				// The list is filled with membership types here, and the click handler later
				// parses its SelectedValue as an int.
				HubControlUtility.Instance().PopulateWithSectionMembershipTypes(SectionMembershipTypeDropDownList);
			}


		}


		public override void DataBind()
		{
			base.DataBind();

            // With the Ldap package configured the form stays hidden whatever the permissions,
            // because the check below can only hide it further.
            if (CommunityServer.Configuration.PackagesConfiguration.GetPackage("Ldap") != null)
                this.AutomatedVisible = false;
            else
                this.AutomatedVisible = true;

			Hub hub = DataSource as Hub;
			// A missing hub, or a user without Section_Manage_Members on it, hides the form.
			if (hub == null || !Permissions.ValidatePermissions(hub, Permission.Section_Manage_Members, HubControlUtility.Instance().GetCurrentCSContext(Page).User))
			{
				this.AutomatedVisible = false;
				return;
			}

		}

		
		private void SubmitButton_Click(object sender, EventArgs e)
		{
			Hub hub = DataSource as Hub;
			if (hub == null)
			{
				return;
			}

			if (!IsValid())
			{
				return;
			}

			// Page validation applies only when the button causes validation, while the form's own
			// IsValid is checked on every click.
			if (SubmitButton.CausesValidation && !Page.IsValid)
			{
				return;
			}
			UserInvitation userInvitation = null;

			char[] delimiter = new char[] { ';' };
			string emailAddress = this.EmailAddressTextBox.Text;

            string[] emailsArr = emailAddress.Split(delimiter);

            foreach (string paramEmail in emailsArr)
            {
                string trim = paramEmail.Trim();
                if (string.IsNullOrEmpty(trim))
                    continue;

                userInvitation = new UserInvitation();

                userInvitation.Email = trim;
                userInvitation.SectionID = hub.SectionID;
                userInvitation.DateInvited = System.DateTime.Now;
                // Each invitation records the accessing user as its UserID and the server's local
                // time as DateInvited.
                userInvitation.UserID = HubControlUtility.Instance().GetCurrentCSContext(Page).User.UserID;
                if (SectionMembershipTypeDropDownList != null)
                {
                    // int.Parse throws FormatException if the selected value is not an integer.
                    // Without the list, every invitation is Regular.
                    userInvitation.SectionMembershipType = (SectionMembershipType)(int.Parse(SectionMembershipTypeDropDownList.SelectedValue));
                }
                else
                {
                    userInvitation.SectionMembershipType = SectionMembershipType.Regular;
                }

                if (MessageTextBox != null)
                {
                    userInvitation.Message = MessageTextBox.Text;
                }

                // The sub-forms run around each Create call, so they run once per address rather
                // than once per submit.
                ExecuteSubFormsBeforeCommit(userInvitation);

                UserInvitations.Create(userInvitation);

                ExecuteSubFormsAfterCommit(userInvitation);
            }

            // SuccessActions receive only the last invitation created, or null when every address
            // was empty.
            if (SuccessActions != null)
            {
                SuccessActions.Execute(this, userInvitation);
            }
            
		}
	}

    #endregion
}
