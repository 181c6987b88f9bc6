/*
 * Form that lets a signed-in user write a new profile message or edit an existing one.
 * AttachChildControls finds the body editor, subject box and submit button by the IDs stored in
 * view state and wires the click handler. DataBind hides the form for anonymous viewers and fills
 * the fields on first load. On click the handler checks edit rights and PopulateMessage copies the
 * fields onto the message. The message is then updated or published to the current profile user,
 * with sub-forms run before and after that commit and success actions run last.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Collections.Generic;

namespace CommunityServer.Messages.Controls
{
	public class CreateEditProfileMessageForm : WrappedFormBase
	{
		protected Editor MessageBodyEditor;
		protected TextBox MessageSubjectTextBox;
		protected IButton SubmitButton;


		/// <summary>
		/// Actions run after a successful save; the setter keeps it among the child controls.
		/// </summary>
		Actions _successActions = null;
		ProfileMessage _message = null;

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
				// Removing the previous instance first leaves only one Actions control among the
				// children when the property is set more than once.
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

		public string MessageBodyEditorId
		{
			get
			{
				object result = ViewState["MessageBodyEditorId"];
				// Empty string when unset; FindControl then finds nothing and AttachChildControls
				// throws.
				return (result != null) ? (string)result : string.Empty;
			}
			set { ViewState["MessageBodyEditorId"] = value; }
		}


		public string MessageSubjectTextBoxId
		{
			get
			{
				object result = ViewState["MessageSubjectTextBoxId"];
				return (result != null) ? (string)result : string.Empty;
			}
			set { ViewState["MessageSubjectTextBoxId"] = value; }
		}


		public string SubmitButtonId
		{
			get
			{
				object result = ViewState["SubmitButtonId"];
				return (result != null) ? (string)result : string.Empty;
			}
			set { ViewState["SubmitButtonId"] = value; }
		}


		public string SubFormIds
		{
			get { return base.InternalSubFormIds; }
			set { base.InternalSubFormIds = value; }
		}


		public override object DataSource
		{
			get
			{
				// Looked up once and cached, but a null result is looked up again on every read
				// because null also means "not loaded".
				if (_message == null)
				{
					_message = MessagingControlUtility.Instance().GetCurrentProfileMessage(this);
				}
				return _message;
			}

			set
			{
				if (value is ProfileMessage)
				{
					_message = value as ProfileMessage;
				}
				else
				{
					// Only a ProfileMessage is accepted, so assigning null throws instead of
					// clearing the cache.
					throw new InvalidCastException("DataSource must be a valid ProfileMessage object");
				}
			}
		}

		public override void DataBind()
		{
			base.DataBind();
			CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

			// If no user, or user is anonymous, hide form
			User user = MessagingControlUtility.Instance().GetCurrentUser(this);
			// Both the user resolved for this control and the accessing user must be signed in, or
			// the form is hidden.
			if (user == null || user.IsAnonymous || csContext.User.IsAnonymous)
			{
				AutomatedVisible = false;
				return;
			}

			// populate the form only if this is an existing message
			// If this is a profile message, only populate the form if the author is the profile owner
			ProfileMessage message = DataSource as ProfileMessage;
			// Prefill only on the first request, so posted text is not overwritten on postback,
			// and only when the recipient and the author are the same user.
			if (message != null && !Page.IsPostBack && message.Recipient.UserID == message.Author.UserID)
			{
				if (MessageBodyEditor != null)
				{
					MessageBodyEditor.Text = message.Body;
				}

				if (MessageSubjectTextBox != null)
				{
					MessageSubjectTextBox.Text = message.Subject;
				}
			}
		}
		
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				// Puts SuccessActions back into Controls before the base adds its own property
				// controls.
				Controls.Add(SuccessActions);
			}
			
			base.AddPropertyControls();
		}
		
		protected override void AttachChildControls()
		{
			MessageBodyEditor = MessagingControlUtility.Instance().FindControl(this, MessageBodyEditorId) as Editor;
			MessageSubjectTextBox = MessagingControlUtility.Instance().FindControl(this, MessageSubjectTextBoxId) as TextBox;
			SubmitButton = MessagingControlUtility.Instance().FindButtonControl(this, SubmitButtonId);

            // All three controls are required; if any is missing, rendering stops with an
            // exception that names the ID properties.
            if ((MessageBodyEditor == null) || (MessageSubjectTextBox == null) || (SubmitButton == null))
            {
                throw new InvalidOperationException("MessageBodyEditorId, MessageSubjectTextBoxId, and SubmitButtonId must be valid controls to render a " +
                    "CreateMessageForm");
            }
            SubmitButton.Click += SubmitButton_Click;
		}

        void SubmitButton_Click(object sender, EventArgs e)
        {
            // Stops if the page validators failed (when the button validates) or if the form's own
            // IsValid rejects it.
            if ((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(Page);

            User owner = MessagingControlUtility.Instance().GetCurrentUser(this);
            // With no profile user there is no target to publish to, so nothing is saved.
            if (owner == null)
            {
                return;
            }

            // An existing message may only be edited by its author or an administrator
            ProfileMessage existing = DataSource as ProfileMessage;
            if (existing != null)
            {
                // Editing needs a signed-in user who is the author or an administrator; a message
                // without an author can be edited only by administrators.
                if (csContext.User.IsAnonymous)
                    return;
                if (!csContext.User.IsAdministrator && (existing.Author == null || existing.Author.UserID != csContext.User.UserID))
                    return;
            }

            ProfileMessage message = PopulateMessage();
            ExecuteSubFormsBeforeCommit(message);

            // For an edit, DataSource still holds the existing message. For a new one it is null,
            // so PublishTo stores it for the owner and returns the saved instance, which the
            // after-commit sub-forms and actions receive.
            if (DataSource != null)
            {
                Messaging.UpdateProfileAnnouncement(message);
            }
            else
            {
                message = message.PublishTo(owner);
            }

            ExecuteSubFormsAfterCommit(message);

            if (SuccessActions != null)
            {
                SuccessActions.Execute(this, message);
            }
        }

        /// <summary>
        /// Reuses the existing message or creates a new one, copies in body and subject, and sets
        /// the author to the accessing user, also when an administrator edits someone else's
        /// message.
        /// </summary>
        protected virtual ProfileMessage PopulateMessage()
		{
			ProfileMessage message = DataSource as ProfileMessage;
			if (message == null)
			{
				message = new ProfileMessage();
			}

            message.Body = MessageBodyEditor.Text;
            message.Subject = MessageSubjectTextBox.Text;
            message.Author = MessagingControlUtility.Instance().GetCurrentCSContext(Page).User;

			return message;
		}
	}
}
