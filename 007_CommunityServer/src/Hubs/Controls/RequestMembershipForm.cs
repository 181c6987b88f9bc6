/*
 * Lets a user ask to join the current hub, or join at once when membership is open. The hub comes
 * from the page context unless assigned; the submit button is required and found by id, while the
 * message box is optional. Data binding hides the form when the hub is missing, is neither public
 * nor community aggregated, or already counts the user as owner, manager or member. The click
 * handler repeats those checks and sends anonymous users to login. It then adds either a Member
 * record or a ModeratedPending record, the latter with an access-request email, and runs the
 * matching actions.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    public class RequestMembershipForm : WrappedFormBase
    {
        protected TextBox MessageTextBox;
        protected IButton SubmitButton;

        private Actions _requestSentActions;
        private Actions _requestAcceptedActions;
        private Hub _hub;

        #region Properties
        /// <summary>
        /// A strongly typed object describing the actions to take when the membership is requested successfully
        /// </summary>
        /// <remarks>Is not required and defaults to null</remarks>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false),
        Description("Defines the actions to take when the membership request is sent successfully.")
        ]
        public virtual Actions RequestSentActions
        {
            get { return _requestSentActions; }
            // The old actions control is removed from the children before the new one is added, so
            // only the current set is a child.
            set
            {
                if (_requestSentActions != null)
                    this.Controls.Remove(_requestSentActions);

                _requestSentActions = value;

                if (_requestSentActions != null)
                    this.Controls.Add(_requestSentActions);
            }
        }

        /// <summary>
        /// A strongly typed object describing the actions to take when the membership request is immediately accepted
        /// </summary>
        /// <remarks>Is not required and defaults to null</remarks>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false),
        Description("Defines the actions to take when the membership request is immediately accepted.")
        ]
        public virtual Actions RequestAcceptedActions
        {
            get { return _requestAcceptedActions; }
            // Same replacement rule as RequestSentActions, keeping at most one accepted-actions
            // child.
            set
            {
                if (_requestAcceptedActions != null)
                    this.Controls.Remove(_requestAcceptedActions);

                _requestAcceptedActions = value;

                if (_requestAcceptedActions != null)
                    this.Controls.Add(_requestAcceptedActions);
            }
        }

        public string SubmitButtonId
        {
            get { return (ViewState["SubmitButtonId"] as string) ?? string.Empty; }
            set { ViewState["SubmitButtonId"] = value; }
        }

        public string MessageTextBoxId
        {
            get { return (ViewState["MessageTextBoxId"] as string) ?? string.Empty; }
            set { ViewState["MessageTextBoxId"] = value; }
        }

        public override Object DataSource
        {
            get
            {
                // The hub is taken from the context only while none is cached; assigning any
                // non-Hub value, null included, throws.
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
        #endregion

        /// <summary>
        /// Both action sets are re-added as children before the base adds its own property
        /// controls; either may be null.
        /// </summary>
        protected override void AddPropertyControls()
        {
            if (RequestAcceptedActions != null)
                this.Controls.Add(RequestAcceptedActions);

            if (RequestSentActions != null)
                this.Controls.Add(RequestSentActions);

            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            SubmitButton = HubControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
            // A missing message box is allowed, while a missing submit button stops rendering with
            // an exception.
            MessageTextBox = HubControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;

            if (SubmitButton == null)
                throw new InvalidOperationException("SubmitButtonId must identify a valid control for the RequestMembershipForm to render");

            SubmitButton.Click += new EventHandler(SubmitButton_Click);
        }

        public override void DataBind()
        {
            base.DataBind();

            Hub hub = DataSource as Hub;
            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

            //abort if the hub is not available, not open to requests or the user is already a member
            if ((hub == null)
                || (!hub.IsPublic && !hub.IsCommunityAggregated)
                || hub.IsMember(csContext.User, SectionMembershipType.Owner | SectionMembershipType.Manager | SectionMembershipType.Member)
                )
            {
                // Hiding ends binding early, so the message-box adjustment below is skipped.
                AutomatedVisible = false;
                return;
            }

            //simple forms which are "MembershipIsOpen" don't need a feedback box.
            if (hub.MembershipIsOpen && MessageTextBox != null)
                MessageTextBox.Visible = false;
        }

        #region Event Handlers

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            EnsureChildControls();
            Hub hub = DataSource as Hub;
            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

            // Repeats the data-binding checks so the handler does nothing for a hub or user the
            // form would have hidden.
            if ((SubmitButton.CausesValidation && !Page.IsValid)
                || (!IsValid())
                ||(hub == null)
                || (!hub.IsPublic && !hub.IsCommunityAggregated)
                || hub.IsMember(csContext.User, SectionMembershipType.Owner | SectionMembershipType.Manager | SectionMembershipType.Member))
            {
                return;
            }

            // Anonymous users are redirected to the login url, and Response.End stops the request
            // before any membership is created.
            if (!csContext.IsAuthenticated)
            {
                csContext.Context.Response.Redirect(Globals.GetSiteUrls().Login);
                csContext.Context.Response.End();
            }
            
            // Open membership makes the user a Member at once, and the accepted actions receive
            // the new membership record.
            if (hub.MembershipIsOpen)
            {
                SectionMembership membership = new SectionMembership();
                membership.ApplicationType = ApplicationType.Hub;
                membership.UserID = csContext.User.UserID;
                membership.SectionID = hub.SectionID;
                membership.MembershipType = SectionMembershipType.Member;
                membership.DateAdded = DateTime.Now;

                SectionMemberships.Add(membership);

                if (RequestAcceptedActions != null)
                    RequestAcceptedActions.Execute(this, membership);
            }
            else
            {
                // An empty message is used when the form has no message box.
                string message = string.Empty;
                if(MessageTextBox != null)
                    message = MessageTextBox.Text;

                SectionMembership membership = new SectionMembership();
                membership.ApplicationType = ApplicationType.Hub;
                membership.UserID = csContext.User.UserID;
                membership.SectionID = hub.SectionID;
                // Closed membership stores the record as ModeratedPending, awaiting approval.
                membership.MembershipType = SectionMembershipType.ModeratedPending;
                membership.DateAdded = DateTime.Now;

                SectionMemberships.Add(membership);

                // The pending membership and the message go to the hub email provider's
                // RequestAccess.
                HubEmailsProvider.Instance().RequestAccess(membership, message);

                // Unlike the accepted actions, the sent actions receive a null parameter.
                if (RequestSentActions != null)
                    RequestSentActions.Execute(this, null);
            }
        }

        #endregion
    }
}
