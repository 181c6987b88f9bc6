/*
 * Lets a section manager accept or reject a pending membership request for a hub. DataSource
 * resolves the current SectionMembership on first read and keeps it. AttachChildControls finds the
 * two buttons through ids held in ViewState and wires their Click handlers. DataBind hides the
 * whole control unless there is a membership, its section is a Hub, and the current user holds
 * Section_Manage on it. Each click handler repeats those checks, adds page validation, and then
 * either promotes the membership to participant or deletes it, sends the matching email, and runs
 * the optional Actions.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;


namespace CommunityServer.Hubs.Controls
{
    public class AcceptRejectMembershipRequestForm : WrappedFormBase
    {
        /// <summary>
        /// Public and resolved in AttachChildControls, so both stay null until that method has run.
        /// </summary>
        public IButton AcceptButton;
        public IButton RejectButton;

        /// <summary>
        /// The Actions collections are also child controls, so the property setters keep them in
        /// the Controls collection.
        /// </summary>
        private Actions _requestRejectedActions;
        private Actions _requestAcceptedActions;
        private SectionMembership _sectionMembership;

        /// <summary>
        /// Defines the actions to take when the membership request is rejected.
        /// </summary>
        [
        Browsable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Description("Defines the actions to take when the membership request is rejected.")
        ]
        public virtual Actions RequestRejectedActions
        {
            get { return _requestRejectedActions; }
            set
            {
                // The old collection is removed before the new one is added, so at most one
                // collection per property sits in Controls. Assigning null only removes the old
                // one.
                if (_requestRejectedActions != null) { Controls.Remove(_requestRejectedActions); }
                _requestRejectedActions = value;
                if (_requestRejectedActions != null) { Controls.Add(_requestRejectedActions); }
            }
        }

        /// <summary>
        /// Defines the actions to take when the membership request is accepted.
        /// </summary>
        [
        Browsable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Description("Defines the actions to take when the membership request is accepted.")
        ]
        public virtual Actions RequestAcceptedActions
        {
            get { return _requestAcceptedActions; }
            set
            {
                if (_requestAcceptedActions != null) { Controls.Remove(_requestAcceptedActions); }
                _requestAcceptedActions = value;
                if (_requestAcceptedActions != null) { Controls.Add(_requestAcceptedActions); }
            }
        }

        /// <summary>
        /// Kept in ViewState so the id survives postbacks; when unset it reads as an empty string,
        /// never null.
        /// </summary>
        public string AcceptButtonId
        {
            get { return (string)(ViewState["AcceptButtonId"] ?? string.Empty); }
            set { ViewState["AcceptButtonId"] = value; }
        }

        public string RejectButtonId
        {
            get { return (string)(ViewState["RejectButtonId"] ?? string.Empty); }
            set { ViewState["RejectButtonId"] = value; }
        }

        public override object DataSource
        {
            get
            {
                // The membership is looked up on first read and cached in the field, so the click
                // handlers and DataBind share one object. If the lookup returns null, the next
                // read tries again.
                if (_sectionMembership == null)
                {
                    _sectionMembership = CSControlUtility.Instance().GetCurrentSectionMembership(this, false);
                }

                return _sectionMembership;
            }
            set
            {
                // Null fails the type test too, so assigning null throws InvalidCastException.
                if (value is SectionMembership)
                {
                    _sectionMembership = (SectionMembership)value;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid SectionMembership object");
            }
        }

        protected override void AddPropertyControls()
        {
            // Re-adds the Actions collections when the base class rebuilds its property controls.
            if (RequestAcceptedActions != null)
                Controls.Add(RequestAcceptedActions);
            if (RequestRejectedActions != null)
                Controls.Add(RequestRejectedActions);

            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            AcceptButton = HubControlUtility.Instance().FindButtonControl(this, AcceptButtonId);
            RejectButton = HubControlUtility.Instance().FindButtonControl(this, RejectButtonId);

            // Both buttons are required, so an empty or unmatched id stops the control here
            // instead of rendering a form that cannot act.
            if (AcceptButton == null || RejectButton == null)
                throw new InvalidOperationException("AcceptButtonId and RejectButtonId must identify valid controls for the AcceptRejectMembershipRequestForm to render");

            AcceptButton.Click += new EventHandler(AcceptButton_Click);
            RejectButton.Click += new EventHandler(RejectButton_Click);
        }
        
       
        public override void DataBind()
        {
            base.DataBind();

            SectionMembership sectionMembership = DataSource as SectionMembership;

            CSContext context = HubControlUtility.Instance().GetCurrentCSContext(Page);

            // The form is shown only to users who can manage the hub section; in every other case
            // the control hides itself.
            if (sectionMembership == null || !(sectionMembership.Section is Components.Hub) || !Permissions.ValidatePermissions(sectionMembership.Section, Permission.Section_Manage, context.User))
            {
                AutomatedVisible = false;
                return;
            }
        }

        /// <summary>
        /// The checks run again on postback because the handler cannot rely on the state that
        /// DataBind saw.
        /// </summary>
        private void RejectButton_Click(object sender, EventArgs e)
        {
            SectionMembership sectionMembership = DataSource as SectionMembership;

            CSContext context = HubControlUtility.Instance().GetCurrentCSContext(Page);

            //If the button in fact does not cause validation, go ahead and update the page's validity anyways.
            if ((RejectButton.CausesValidation && !Page.IsValid) ||
                !IsValid() ||
                sectionMembership == null ||
                !(sectionMembership.Section is Components.Hub) ||
                !Permissions.ValidatePermissions(sectionMembership.Section, Permission.Section_Manage, context.User))
                return;

            // The rejection email gets the membership before that membership is deleted. The
            // Actions run last with the same object.
            HubEmailsProvider.Instance().AccessRequestRejected(sectionMembership);
            SectionMemberships.DeleteSectionMembership(sectionMembership);

            if (RequestRejectedActions != null)
                RequestRejectedActions.Execute(this, sectionMembership);
        }

        /// <summary>
        /// Acceptance promotes the existing membership record in place rather than creating a new
        /// one.
        /// </summary>
        private void AcceptButton_Click(object sender, EventArgs e)
        {
            SectionMembership sectionMembership = DataSource as SectionMembership;

            CSContext context = HubControlUtility.Instance().GetCurrentCSContext(Page);

            //If the button in fact does not cause validation, go ahead and update the page's validity anyways.
            if ((AcceptButton.CausesValidation && !Page.IsValid) ||
                !IsValid() ||
                sectionMembership == null ||
                !(sectionMembership.Section is Components.Hub) ||
                !Permissions.ValidatePermissions(sectionMembership.Section, Permission.Section_Manage, context.User))
                return;

            // The old type is kept in PreviousMembershipType, the record becomes
            // SectionParticipant, and DateAdded is reset to the server's local time.
            sectionMembership.PreviousMembershipType = sectionMembership.MembershipType;
            sectionMembership.MembershipType = SectionMembershipType.SectionParticipant;
            sectionMembership.DateAdded = DateTime.Now;
            SectionMemberships.Update(sectionMembership);

            // The acceptance email goes out only after the update call has returned.
            HubEmailsProvider.Instance().AccessRequestAccepted(sectionMembership);

            if (RequestAcceptedActions != null)
                RequestAcceptedActions.Execute(this, sectionMembership);
        }
    }
}
