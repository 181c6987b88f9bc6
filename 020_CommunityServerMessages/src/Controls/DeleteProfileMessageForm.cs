/*
 * Drives a delete button for one profile message. AttachChildControls finds the button by
 * DeleteButtonId and hooks its click. DataBind hides the form unless the message resolves, the
 * user is signed in, and the message is among those Messaging returns for that user; it then adds
 * an optional confirm prompt. On click the same membership check runs again: the author's own
 * message is deleted as an announcement, any other is deleted as a comment for the accessing user,
 * and SuccessActions then run.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls {

	/// <summary>
	/// Deletes a profile message for the accessing user if they are the author or recipient.
	/// </summary>
	public class DeleteProfileMessageForm : WrappedFormBase {

        #region Properties controls

        /// <summary>
        /// Assigned in AttachChildControls; both DataBind and the click handler work through this
        /// reference.
        /// </summary>
        public IButton DeleteButton;

        private Actions _successActions;
        [PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Description("Defines the action to take after the form is processed successfully"),
        Browsable(false)]
        public virtual Actions SuccessActions {
            get { return _successActions; }
            set {
                // Only the current SuccessActions instance is kept as a child control; the
                // previous one is removed first.
                if(_successActions != null) {
                    this.Controls.Remove(_successActions);
                }
                _successActions = value;
                if(_successActions != null) {
                    this.Controls.Add(_successActions);
                }
            }
        }

        #endregion

        public string DeleteButtonId {
            // The cast comes before the coalesce, so an unset ViewState entry reads as an empty
            // string. The same applies to the confirmation properties below.
            get { return (string)this.ViewState["DeleteButtonId"] ?? string.Empty; }
            set { this.ViewState["DeleteButtonId"] = value; }
        }

        private ProfileMessage _message;
        public override object DataSource {
            get {
                // Falls back to the profile message of the surrounding data container. A null
                // result is not cached.
                if(_message == null) {
                    _message = MessagingControlUtility.Instance().GetCurrentProfileMessage(this);
                }

                return _message;
            }
            set {
                // Only a ProfileMessage is accepted; null throws as well.
                if(value is ProfileMessage) {
                    _message = value as ProfileMessage;
                } else {
                    throw new InvalidCastException("DataSource must be a valid ProfileMessage object");
                }
            }
        }

        public string ConfirmationResourceName {
            get { return (string)this.ViewState["ConfirmationResourceName"] ?? string.Empty; }
            set { this.ViewState["ConfirmationResourceName"] = value; }
        }

        public string ConfirmationResourceFile {
            get { return (string)this.ViewState["ConfirmationResourceFile"] ?? string.Empty; }
            set { this.ViewState["ConfirmationResourceFile"] = value; }
        }

        public string ConfirmationText {
            get { return (string)this.ViewState["ConfirmationText"] ?? string.Empty; }
            set { this.ViewState["ConfirmationText"] = value; }
        }

        #region Automated Visibility

        /// <summary>
        /// If current user is not the author or recipient of a message
        /// then hide the delete controls.
        /// </summary>
        public override void DataBind() {
            // Base binding runs first. Each check below then either hides the form and returns, or
            // lets binding continue.
            base.DataBind();

            ProfileMessage message = DataSource as ProfileMessage;
            if(message == null) {
                AutomatedVisible = false;
                return;
            }

            CSContext context = MessagingControlUtility.Instance().GetCurrentCSContext(Page);
            if(context.User.IsAnonymous) {
                AutomatedVisible = false;
                return;
            }

            // The message counts as deletable only if its id matches one of the messages Messaging
            // returns for the accessing user.
            bool isAuthorized = false;
            MessageCollection messages = Messaging.GetProfileMessagesFor(context.User);
            if(messages != null) {
                foreach(ProfileMessage m in messages) {
                    if(message.Id.Equals(m.Id)) {
                        isAuthorized = true;
                        break;
                    }
                }
            }

            if(!isAuthorized) {
                AutomatedVisible = false;
                return;
            }

            // A resource string takes precedence over ConfirmationText, and with neither set no
            // prompt is added. The text passes through JavaScript.Encode before it is placed
            // inside the quoted confirm call.
            if(!string.IsNullOrEmpty(ConfirmationResourceName)) {
                DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
            } else if(!string.IsNullOrEmpty(ConfirmationText)) {
                DeleteButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
            }
        }
        #endregion

        #region Control Logic

        protected override void AttachChildControls() {
            // Throws InvalidOperationException when the id matches no button, so a form that is
            // set up wrongly fails before rendering.
            DeleteButton = MessagingControlUtility.Instance().FindButtonControl(this, DeleteButtonId);
            if(DeleteButton == null) {
                throw new InvalidOperationException("DeleteButtonId must be a valid IButton control to render a DeleteProfileMessageForm");
            }
            DeleteButton.Click += new EventHandler(DeleteButton_Click);
        }

        #endregion

        #region Property Controls Creation

        protected override void AddPropertyControls() {
            if(SuccessActions != null) {
                this.Controls.Add(SuccessActions);
            }

            base.AddPropertyControls();
        }

        #endregion

        #region Event Handlers

        private void DeleteButton_Click(object sender, EventArgs e) {
            // Stops when page validation applies and failed, or when the form's own IsValid check
            // fails.
            if((DeleteButton.CausesValidation && !Page.IsValid) || !IsValid()) {
                return;
            }

            ProfileMessage profileMessage = DataSource as ProfileMessage;
            if(profileMessage == null) {
                return;
            }

            CSContext context = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

            // The membership check is repeated here at click time, independent of whether DataBind
            // hid the form.
            bool isAuthorized = false;
            MessageCollection entries = Messaging.GetProfileMessagesFor(context.User);
            foreach(ProfileMessage m in entries) {
                if(profileMessage.Id.Equals(m.Id)) {
                    isAuthorized = true;
                    break;
                }
            }

            if(!isAuthorized) {
                return;
            }

            // When the author deletes their own message, it is removed as an announcement by id.
            // Any other authorized user removes it as a comment, passing their own user id.
            if(profileMessage.Author.UserID == context.User.UserID) {
                Messaging.DeleteProfileAnnouncement(profileMessage.Id);
            } else {
                Messaging.DeleteProfileComment(profileMessage.Id, context.User.UserID);
            }

            // SuccessActions run only after a delete call has been made, and they receive the
            // message that was deleted.
            if(SuccessActions != null) {
                SuccessActions.Execute(this, profileMessage);
            }
        }

        #endregion
	}
}
