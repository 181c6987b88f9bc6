using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;
using CommunityServer.Hubs.Controls;

namespace CommunityServer.Hubs.Controls
{
	/// <summary>
	/// A form for deleting an existing section member
	/// </summary>
	public class DeleteMemberForm : WrappedFormBase
	{
		private IButton DeleteButton;

		private Actions _successActions;
		/// <summary>
		/// The actions to take when the form is successfully processed
		/// </summary>
		[
		DefaultValue(null),
		Browsable(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		Description("Defines the actions to take when the section member is deleted successfully")
		]
		public virtual Actions SuccessActions
		{
			get
			{
				return _successActions;
			}
			set
			{
				// The old actions control is taken out of the child tree before the new one goes
				// in, so replacing the actions never leaves two sets attached.
				if (_successActions != null) Controls.Remove(_successActions);
				_successActions = value;
				if (_successActions != null) Controls.Add(_successActions);
			}
		}

		/// <summary>
		/// The ID of the delete button
		/// </summary>
		public string DeleteButtonId
		{
			get
			{
				return (string)ViewState["DeleteButtonId"] ?? string.Empty;
			}
			set
			{
				ViewState["DeleteButtonId"] = value;
			}
		}

		private SectionMembership _sectionMember;
		/// <summary>
		/// Gets or sets the data being bound
		/// </summary>
		/// <value></value>
		public override object DataSource
		{
			get
			{
				// Loaded lazily from the current context and cached, so later reads return the
				// same membership even if the context changes.
				if (_sectionMember == null)
				{
					_sectionMember = HubControlUtility.Instance().GetCurrentSectionMembership(this, false);
				}
				return _sectionMember;
			}
			set
			{
				// A null value also fails this check and throws, so the source cannot be cleared
				// once set.
				if (value is SectionMembership)
				{
					_sectionMember = (SectionMembership)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
				}
			}
		}

		/// <summary>
		/// Adds the property controls (controls/actions defined as properties)
		/// </summary>
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null) Controls.Add(SuccessActions);
			base.AddPropertyControls();
		}

		/// <summary>
		/// Attaches the child controls of the form
		/// </summary>
		protected override void AttachChildControls()
		{
			// Throws rather than rendering a form whose delete button could never be wired up.
			DeleteButton = HubControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
			if (DeleteButton == null) throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteMemberForm");
			DeleteButton.Click += new EventHandler(DeleteButton_Click);

		}

		/// <summary>
		/// Databinds the form
		/// </summary>
		public override void DataBind()
		{
			base.DataBind();
			SectionMembership sectionMembership = DataSource as SectionMembership;
			if (sectionMembership != null)
			{
				Hub hub =  sectionMembership.Section as Hub;
				// The form hides itself when the section is not a hub or the current user lacks
				// remove permission on it.
				if (hub == null || !Permissions.ValidatePermissions(hub,Permission.Administer,HubControlUtility.Instance().GetCurrentCSContext(Page).User))
				{
					AutomatedVisible = false;
				}
			}
		}

		/// <summary>
		/// Called when the user attempts to delete the member 
		/// </summary>
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			SectionMembership sectionMember = DataSource as SectionMembership;
			if (sectionMember == null) return;

			// If the form isn't valid or the delete button is configured to validate the page, and the page is not valid, then break out of here			
			if (!IsValid()) return;
			// Page validation only counts when the button itself is set to validate.
			if (DeleteButton.CausesValidation && !Page.IsValid) return;

			//can't delete the last owner
			if (sectionMember.MembershipType == SectionMembershipType.Owner && SectionMemberships.GetSectionMembership(sectionMember.SectionID, SectionMembershipType.Owner).Count == 1)
			{
				// A section must keep at least one owner, so removing the sole owner silently does
				// nothing.
				return;
			}

			// Subscriptions are cleared before the membership row is removed, while the section
			// and user IDs are still tied to a member.
			ThreadTracking.SetSectionSubscriptionType(sectionMember.SectionID,sectionMember.UserID,EmailSubscriptionType.None);
			SectionMemberships.DeleteSectionMembership(sectionMember);

			// Execute all of the actions in the success group
			if (SuccessActions != null) SuccessActions.Execute(this, sectionMember);
		}
	}
}
