using System;
using System.ComponentModel;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
	public class CancelMembershipForm : CommunityServer.Controls.WrappedFormBase
	{

		#region Properties

		CommunityServer.Controls.IButton DeleteButton;
		CommunityServer.Controls.Actions _successActions;
		SectionMembership _sectionMember;

		/// <summary>
		/// Gets/sets the actions to be performed when the section member is successfully
		/// deleted.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Defines the actions to take when the section member is deleted successfully")]
		public virtual CommunityServer.Controls.Actions SuccessActions
		{
			get {
				return _successActions; 
			}
			set {
				if( _successActions != null )
					this.Controls.Remove(_successActions);
				_successActions = value;
				if( _successActions != null )
					this.Controls.Add(_successActions);
			}
		}

		/// <summary>
		/// Gets/sets the ID of the DeleteButton button
		/// </summary>
		public string DeleteButtonId { get {return((string)ViewState["DeleteButtonId"]) ?? string.Empty;} set {ViewState["DeleteButtonId"] = value;}}

		/// <summary>
		/// Gets/sets the DataSource - the section member to be deleted
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_sectionMember == null)
				{
					_sectionMember = HubControlUtility.Instance().GetCurrentSectionMembership(this, true);
				}
				return _sectionMember;
			}
			set
			{
				if (value is SectionMembership)
					_sectionMember = value as SectionMembership;
				else
					throw new InvalidCastException("DataSource must be a valid SectionMembership object");
			}
		}

		#endregion

		#region Event Handlers

		#region EventHandler

		protected override void AddPropertyControls()
		{
			if( SuccessActions != null )
				Controls.Add(SuccessActions);

			base.AddPropertyControls();
		}

		/// <summary>Attaches the controls.</summary>
		protected override void AttachChildControls()
		{
			// attach controls
			DeleteButton = HubControlUtility.Instance().FindButtonControl(this, this.DeleteButtonId);
			if(DeleteButton == null )
				throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a CancelMembershipForm");

			DeleteButton.Click += new EventHandler(DeleteButton_Click);
		}

		public override void DataBind()
		{
			base.DataBind();

			SectionMembership membership = DataSource as SectionMembership;
			if (membership != null)
			{
				Hub hub = membership.Section as Hub;
				if (hub == null || membership.UserID != HubControlUtility.Instance().GetCurrentCSContext(Page).User.UserID)
				{
					// logged in user does not match the UserID - no cancellations for you
					AutomatedVisible = false;
				}

				if (membership.MembershipType == SectionMembershipType.Owner &&
				SectionMemberships.GetSectionMembership(membership.SectionID, SectionMembershipType.Owner).Count == 1)
				{
					//you cant cancel the owner role if there is only one owner!
					AutomatedVisible = false;
				}
			}
			else
			{
				AutomatedVisible = false;
			}
		}

		#endregion

		/// <summary>
		/// Handles the delete button on the form -- cancels the membership and executes success actions
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			SectionMembership membership = DataSource as SectionMembership;

				if (membership == null)
					return;

			if( !IsValid()
			|| (DeleteButton.CausesValidation && !Page.IsValid) )
				return;

			Hub hub = membership.Section as Hub;
			if (hub == null || membership.UserID != HubControlUtility.Instance().GetCurrentCSContext(Page).User.UserID)
			{
				// logged in user does not match the UserID - no cancellations for you
				return;
			}

			if (membership.MembershipType == SectionMembershipType.Owner &&
				SectionMemberships.GetSectionMembership(membership.SectionID, SectionMembershipType.Owner).Count == 1)
			{
				//you cant cancel the only owner!
				return;
			}
					// turn off new post emails
			ThreadTracking.SetSectionSubscriptionType(membership.SectionID, membership.UserID, EmailSubscriptionType.NoEmail);


				// delete the membership
				SectionMemberships.DeleteSectionMembership(membership);

				if( SuccessActions != null )
					SuccessActions.Execute(this, membership);
           
		}

		#endregion

	}
}
