/*
 * Lets a hub administrator approve or delete a contact request for the current hub. The request
 * comes from the page context unless assigned. One or both buttons are located by id, and each
 * wired click handler rechecks validity. Approving notifies every resolvable hub owner by email,
 * deleting removes the request, and both then run the shared success actions. Data binding and
 * IsValid apply the same gate: a request, a current hub, and Administer permission on that hub for
 * the current user.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Hubs.Controls
{
    public class ApproveDeleteHubContactRequestForm : WrappedFormBase
    {
        protected Actions _successActions;
        protected IButton DeleteButton;
        protected IButton ApproveButton;

        private HubContactRequest _contactRequest;

        #region Actions
        /// <summary>
        /// A strongly typed object describing the actions to take when the form is successfully processed
        /// </summary>
        /// <remarks>Is not required and defaults to null</remarks>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false),
        Description("Defines the actions to take when the approve delete form is submitted successfully")
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // The old Actions control is removed from the children before the new one is added, so
            // at most one set is a child.
            set
            {
                if (_successActions != null)
                    this.Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    this.Controls.Add(_successActions);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// An implicit property defining the id of the delete button control
        /// </summary>
        public string DeleteButtonId
        {
            get { return (ViewState["DeleteButtonId"] as string) ?? string.Empty; }
            set { ViewState["DeleteButtonId"] = value; }
        }

        /// <summary>
        /// An implicit property defining the id of the approve button control
        /// </summary>
        public string ApproveButtonId
        {
            get { return (ViewState["ApproveButtonId"] as string) ?? string.Empty; }
            set { ViewState["ApproveButtonId"] = value; }
        }
        #endregion

        public override object DataSource
        {
            get
            {
                if(_contactRequest == null)
                    _contactRequest = HubControlUtility.Instance().GetCurrentHubContactRequest(this);

                return _contactRequest;
            }
            set
            {
                if (value is HubContactRequest)
                    _contactRequest = value as HubContactRequest;
                else
                    throw new InvalidCastException("DataSource must be a valid HubContactRequest object");
            }
        }

        /// <summary>
        /// Re-adds the success actions as a child whenever property controls are rebuilt; null
        /// actions are skipped.
        /// </summary>
        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            DeleteButton = HubControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
            ApproveButton = HubControlUtility.Instance().FindButtonControl(this, ApproveButtonId);

            // Either button alone is enough. Rendering fails only when neither id resolves to a
            // control, and only found buttons get click handlers.
            if (DeleteButton == null
                && ApproveButton == null)
            {
                throw new InvalidOperationException("ApproveButtonId or DeleteButtonId must reference valid controls for the ApproveDeleteHubContactRequestForm to render");
            }

            if (DeleteButton != null)
                DeleteButton.Click += new EventHandler(DeleteButton_Click);

            if(ApproveButton != null)
                ApproveButton.Click += new EventHandler(ApproveButton_Click);
        }

        public override void DataBind()
        {
            base.DataBind();

            HubContactRequest contactRequest = DataSource as HubContactRequest;
            Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

            // A missing request or hub, or lack of Administer permission, hides the whole form;
            // the early return skips the approve-button adjustment.
            if (contactRequest == null
                || hub == null
                || !Permissions.ValidatePermissions(hub, Permission.Administer, csContext.User))
            {
                AutomatedVisible = false;
                return;
            }

            // A request that is not moderated leaves only delete on offer, provided the approve
            // button was found.
            if (!contactRequest.IsModerated && ApproveButton != null)
                ApproveButton.Visible = false;
        }

        #region Event Handlers

        private void ApproveButton_Click(object sender, System.EventArgs e)
        {
            // Ensures the buttons and other child controls exist before the handler reads them.
            EnsureChildControls();
            HubContactRequest contactRequest = DataSource as HubContactRequest;
            Hub hub = HubControlUtility.Instance().GetCurrentHub(this);

            // IsValid repeats the hub and permission checks, so a null hub cannot reach the
            // SectionID use below.
            if ((ApproveButton.CausesValidation && !Page.IsValid)
                || (!IsValid() || contactRequest == null))
            {
                return;
            }

            HubContactRequests.ApproveHubContactRequest(contactRequest.Id, hub.SectionID);
            

            //get the hub's home page url
            string url = Globals.FullPath(HubUrls.Instance().HomePage(hub.ApplicationKey));

            // Each owner name is resolved to a user, and names that resolve to nobody are skipped,
            // so the remaining owners are still emailed.
            foreach (string user in hub.OwnerArray)
            {
                User owner = Users.GetUser(user);

                if (owner != null)
                {
                    // The queued email goes to the owner's address with the requester's address,
                    // subject, body and name, plus the hub name and the home page url built above.
                    CommonEmailsProvider.Instance().QueueContactRequest(owner.Email, contactRequest.EmailAddress, contactRequest.Subject, contactRequest.Body, hub.Name, url, contactRequest.Name);
                }
            }


            // Success actions get a null parameter after approval, the same as after deletion.
            if (SuccessActions != null)
                SuccessActions.Execute(this, null);
        }

        private void DeleteButton_Click(object sender, System.EventArgs e)
        {
            EnsureChildControls();
            HubContactRequest contactRequest = DataSource as HubContactRequest;
            Hub hub = HubControlUtility.Instance().GetCurrentHub(this);

            if ((DeleteButton.CausesValidation && !Page.IsValid)
                || (!IsValid() || contactRequest == null))
            {
                return;
            }

            // Deletes by request id within the hub's section; unlike approval, no owner email is
            // queued.
            HubContactRequests.Delete(contactRequest.Id, hub.SectionID);

            if (SuccessActions != null)
                SuccessActions.Execute(this, null);
        }

        #endregion

        public override bool IsValid()
        {
            HubContactRequest contactRequest = DataSource as HubContactRequest;
            Hub hub = HubControlUtility.Instance().GetCurrentHub(this);
            CSContext csContext = HubControlUtility.Instance().GetCurrentCSContext(Page);

            // Mirrors the data-binding gate so a posted click cannot act when the request, hub or
            // permission is missing; the base check runs only when these pass.
            if (contactRequest == null
                || hub == null
                || !Permissions.ValidatePermissions(hub, Permission.Administer, csContext.User))
            {
                return false;
            }

            return base.IsValid();
        }


    }
}
