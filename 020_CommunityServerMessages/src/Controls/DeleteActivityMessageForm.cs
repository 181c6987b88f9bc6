/*
 * Form that deletes one activity message when its delete button is clicked. DataSource supplies
 * the message, loaded lazily from the request unless it is assigned. DataBind hides the form and
 * IsValid rejects the click under the same rules. There must be a message, the accessing user must
 * be signed in and be its author or an administrator, and for a message with a positive GroupId
 * the user also needs the hub's HubManageDiscussions permission. After deletion the configured
 * success actions run with the deleted message.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
    public class DeleteActivityMessageForm : WrappedFormBase
    {
        /// <summary>
        /// Filled by AttachChildControls from DeleteButtonId.
        /// </summary>
        public IButton DeleteButton;

        Actions _successActions = null;
        ActivityMessage _activityMessage = null;

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false),
        Description("Defines the action to take after the form is processed successfully"),
        DefaultValue(null)
        ]
        public virtual Actions SuccessActions
        {
            get
            {
                return _successActions;
            }
            set
            {
                if (_successActions != null)
                {
                    Controls.Remove(_successActions);
                }
                _successActions = value;
                if (_successActions != null)
                {
                    Controls.Add(_successActions);
                }
            }
        }


        public string DeleteButtonId
        {
            get { 
                object value = ViewState["DeleteButtonId"];
                // Empty when unset, which makes the lookup in AttachChildControls fail and throw.
                return (value != null) ? (string)value : string.Empty;
            }
            set { ViewState["DeleteButtonId"] = value; }
        }


        /// <summary>
        /// Get/Set the DataSource as an ActivityMessage object
        /// </summary>
        /// <remarks>
        /// If not set, the data source will be retrieved from the post params.
        /// </remarks>
        public override object DataSource
        {
            get
            {
                if (_activityMessage == null)
                {
                    // Cached after the first non-null result; a null lookup is repeated on every
                    // read.
                    _activityMessage = MessagingControlUtility.Instance().GetCurrentActivityMessage(this);
                }
                return _activityMessage;
            }

            set
            {
                if (value is ActivityMessage)
                {
                    _activityMessage = value as ActivityMessage;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid ActivityMessage object");
                }
            }
        }

        protected override void AttachChildControls()
        {
            DeleteButton = MessagingControlUtility.Instance().FindButtonControl(this, DeleteButtonId);

            if (DeleteButton == null)
            {
                throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a " +
                    "DeleteActivityMessageForm");
            }

            // The handler only deletes after the page validators and IsValid pass.
            DeleteButton.Click += new EventHandler(this.DeleteButton_Click);
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
            {
                Controls.Add(SuccessActions);
            }

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind();

            ActivityMessage test = DataSource as ActivityMessage;
            if (test == null)
            {
                // With no message there is nothing to delete, so the form stays hidden.
                AutomatedVisible = false;
            }
            else
            {
                CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

                if (csContext.User.IsAnonymous)
                    AutomatedVisible = false;
                // Show if owner or administrator
                else if (!csContext.User.IsAdministrator && csContext.User.UserID != test.Author.UserID)
                    AutomatedVisible = false;
                else if (test.GroupId != null && test.GroupId > 0)
                {
                    // Reached only after the owner test passes, so a site administrator still
                    // needs the hub permission for a group message. For example, GroupId 7 loads
                    // hub 7 and checks HubManageDiscussions for the user.
                    var hub = Hubs.Components.Hubs.GetHub((int) test.GroupId);
                    if(!Permissions.ValidatePermissions(hub, Permission.HubManageDiscussions, csContext.User))
                        AutomatedVisible = false;
                }
            }
        }

        void DeleteButton_Click(object sender, EventArgs e)
        {

            // IsValid repeats the visibility rules at click time, so the delete depends on the
            // same checks as rendering.
            if ((DeleteButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            ActivityMessage message = DataSource as ActivityMessage;
            // Deletes by Id; the success actions then get the in-memory message, which is no
            // longer in storage.
            Messaging.DeleteActivityMessage(message.Id);

            if (SuccessActions != null)
            {
                SuccessActions.Execute(this, message);
            }
        }

        public override bool IsValid()
        {
            var test = DataSource as ActivityMessage;
            if (test == null)
                return false;

            var csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

            if (csContext.User.IsAnonymous)
                return false;
            // Show if owner or administrator
            if (!csContext.User.IsAdministrator && csContext.User.UserID != test.Author.UserID)
                return false;
            if (test.GroupId != null && test.GroupId > 0)
            {
                var hub = Hubs.Components.Hubs.GetHub((int)test.GroupId);
                if (!Permissions.ValidatePermissions(hub, Permission.HubManageDiscussions, csContext.User))
                    return false;
            }

            // The base validation decides only after all of the message rules pass.
            return base.IsValid();
        }
    }
}
