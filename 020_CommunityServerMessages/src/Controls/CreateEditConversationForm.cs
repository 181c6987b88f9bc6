using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	/// <summary>
	/// Form that starts a new conversation or replies to the one in DataSource. Child controls are
	/// located by the *Id properties, and the editor and submit button are required.
	/// </summary>
	public class CreateEditConversationForm :  WrappedFormBase
	{
        protected Editor MessageBodyEditor;
		protected TextBox MessageSubjectTextBox;
		protected UserLookUpTextBox MessageRecipientsUserLookUpTextBox;
        protected IButton SubmitButton;

        private Actions _successActions;


        private Conversation _conversation;

        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Browsable(false),
        Description("Defines the action to take after the form is processed successfully")
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // The previous actions control is removed before the new one is added, so that
                // replacing the property never leaves two action controls in the child tree.
                if (_successActions != null)
                    Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        public string MessageBodyEditorId
        {
            get
            {
                // Each Id property falls back to String.Empty when unset, so FindControl gets an
                // empty id rather than null.
                object o = ViewState["MessageBodyEditorId"];
                if (o != null)
                    return o as string;
                else
                    return String.Empty;
            }
            set
            {
                ViewState["MessageBodyEditorId"] = value;
            }
        }

        public string MessageSubjectTextBoxId
        {
            get
            {
                object o = ViewState["MessageSubjectTextBoxId"];
                if (o != null)
                    return o as string;
                else
                    return String.Empty;
            }
            set
            {
                ViewState["MessageSubjectTextBoxId"] = value;
            }
        }

        public string MessageRecipientsUserLookUpTextBoxId
        {
            get
            {
                object o = ViewState["MessageRecipientsUserLookUpTextBoxId"];
                if (o != null)
                    return o as string;
                else
                    return String.Empty;
            }
            set
            {
                ViewState["MessageRecipientsUserLookUpTextBoxId"] = value;
            }
        }

        public string SubmitButtonId
        {
            get
            {
                object o = ViewState["SubmitButtonId"];
                if (o != null)
                    return o as string;
                else
                    return String.Empty;
            }
            set
            {
                ViewState["SubmitButtonId"] = value;
            }
        }


        /// <summary>
        /// Gets or sets the sub form ids.
        /// </summary>
        /// <value>The ids of BrandedForms to render at the end of processing for logic extensions to this form</value>
        public string SubFormIds
        {
            get { return this.InternalSubFormIds; }
            set { this.InternalSubFormIds = value; }
        }

        /// <summary>
        /// The getter resolves the conversation from the context on first read and caches it.
        /// Setting any non-Conversation value, including null, throws.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // explicit datasource not specified, look for context
                if (_conversation == null)
                    _conversation = MessagingControlUtility.Instance().GetCurrentConversation(this);

                return _conversation;
            }
            set
            {
                if (value is Conversation)
                    _conversation = value as Conversation;
                else
                    throw new InvalidCastException("DataSource must be a valid Conversation object");
            }
        }

        /// <summary>
        /// Binds a data source to the invoked server control and all its child controls.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind ();

			User user = MessagingControlUtility.Instance().GetCurrentUser(this);
			CSContext csContext = MessagingControlUtility.Instance().GetCurrentCSContext(this.Page);

            // anonymous users cannot send messages...so disable the form
            if (csContext.User.IsAnonymous)
            {
                this.AutomatedVisible = false;
                return;
            }


            //if we aren't in a context of replying to a converstation then we are starting a new converstaion
            //so the subject textbox is required.  If not specified this is a user error
            Conversation conversation = DataSource as Conversation;
            // Without a conversation this is a new thread, which needs both a recipient box and a
            // subject box. The check throws rather than rendering a form that cannot be sent.
            if(conversation == null)
            {
                if (MessageRecipientsUserLookUpTextBox == null || MessageSubjectTextBox == null)
                    throw new InvalidOperationException("MessageRecipientsUserLookUpTextBoxId and MessageSubjectTextBoxId must be valid to render the CreateEditConversationForm when you are creating a conversation");
            }

			// in case we are trying to reply to posted
			if(user != null &&
				MessageRecipientsUserLookUpTextBox != null &&
				this.Page.IsPostBack == false &&
				this.DataSource == null && csContext.GetIntFromQueryString("PostID", -1) < 1)
			{
                List<User> selectedUsers = new List<User>();
                selectedUsers.Add(user);

				MessageRecipientsUserLookUpTextBox.SelectedUsers = selectedUsers;
			}
            //if we are replying to a conversation, add participants and subject
            else if (conversation != null)
            {
                // VERIFY - Make sure the current user is part of this conversation
                bool verified = false;
                // A reply is allowed only when the current user is listed as a participant.
                // Otherwise the form hides itself, so outsiders never see the subject or the
                // recipients.
                foreach (User participant in conversation.Participants)
                {
                    if (participant.UserID == csContext.User.UserID)
                    {
                        verified = true;
                        break;
                    }
                }
                if (!verified)
                {
                    this.AutomatedVisible = false;
                    return;
                }

                // Prefill happens only on the first load, so a postback does not overwrite what
                // the user typed.
                if (Page.IsPostBack == false)
                {
                    if (MessageRecipientsUserLookUpTextBox != null)
                    {
                        // Recipients are locked on a reply, because SaveMessage sends to the
                        // conversation's participants and ignores this box.
                        MessageRecipientsUserLookUpTextBox.Enabled = false;
                        List<User> selected = new List<User>();
                        foreach (User participant in conversation.Participants)
                        {
                            selected.Add(participant);
                        }
                        MessageRecipientsUserLookUpTextBox.SelectedUsers = selected;
					}

                    if (MessageSubjectTextBox != null)
                    {
                        MessageSubjectTextBox.Text = conversation.LastMessage.Subject;
					}
				}
			}


            //if we were given a post ID to reply to, lets show some body text that links back to that
            //post
            if(conversation == null && Page.IsPostBack == false)
            {
                // When a PostID is present, the code tries the post resolved by the utility first,
                // then falls back to the page context. If neither finds a post, nothing is
                // prefilled.
                if (csContext.QueryString["PostID"] != null)
                {
                    //try to get the current post
                    Post post = CSControlUtility.Instance().GetCurrentPost(this);
                    
                    //cant get a post or one wasnt found, just check the current page
                    if (post == null)
                        post = CSControlUtility.Instance().GetPageContext(Page).GetCurrent<Post>(default(ApplicationType));

                    //if we have a post then build up some subject and body text
                    //to pre-populate the form
                    if (post != null)
                    {
                        if (MessageSubjectTextBox != null)
                            MessageSubjectTextBox.Text = String.Format(ResourceManager.GetString("Conversation_Post_Subject"), post.Subject);

                        if(MessageBodyEditor != null)
                            this.MessageBodyEditor.Text += String.Format(ResourceManager.GetString("Conversation_Post_Body"), Globals.FullPath(post.Uri.ToString()));
                    }
                }
            }
        }


        protected override void AddPropertyControls()
        {
            // Re-adds SuccessActions to Controls before the base runs, so the actions control is
            // part of the tree when children are built.
            if (SuccessActions != null)
                this.Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }


        protected override void AttachChildControls()
        {
            MessageBodyEditor = MessagingControlUtility.Instance().FindControl(this, MessageBodyEditorId) as Editor;
            MessageSubjectTextBox = MessagingControlUtility.Instance().FindControl(this, MessageSubjectTextBoxId) as TextBox;
            MessageRecipientsUserLookUpTextBox = MessagingControlUtility.Instance().FindControl(this, MessageRecipientsUserLookUpTextBoxId) as UserLookUpTextBox;
            SubmitButton = MessagingControlUtility.Instance().FindButtonControl(this, SubmitButtonId);


            // The editor and submit button are mandatory in both modes, while the subject and
            // recipient boxes are optional and checked in DataBind.
            if (MessageBodyEditor == null || SubmitButton == null)
                throw new InvalidOperationException("MessageBodyEditorId and SubmitButtonId must be valid controls to render a CreateEditConversationForm");

			SubmitButton.Click += new EventHandler(SubmitButton_Click);
        }


		/// <summary>
		/// Handles the Click event of the SubmitButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		void SubmitButton_Click(object sender, EventArgs e)
		{
			// Page validation is honoured only when the button triggers it, and the form's own
			// IsValid is checked next.
			if (SubmitButton.CausesValidation && !Page.IsValid)
				return;

		    if (!IsValid())
                return;

		    CSContext cntx = MessagingControlUtility.Instance().GetCurrentCSContext(this.Page);
			ConversationMessage newMessage = PopulateMessage();

		    // Sub forms and success actions run only when the save returns a conversation, so a
		    // failed send triggers neither.
		    Conversation conversation = this.SaveMessage(newMessage);
		
		    if (conversation != null)
		    {
                this.ExecuteSubFormsAfterCommit(conversation);
		        if (SuccessActions != null)
                {
                    SuccessActions.Execute(this, conversation);
                }
		    }
		}

        /// <summary>
        /// internally do the work while populating the a ConversationMessage object
        /// </summary>
        protected virtual ConversationMessage PopulateMessage()
        {
			ConversationMessage newMessage = new ConversationMessage();
            newMessage.Body = MessageBodyEditor.Text;

            //if the message subject exists, which it only except when creating a topic
            //completely new (not a reply) the subject comes from the text box, otherwise
            // if we are expecting a conversation as a datasource then retrieve the subject
            //of that conversation
			if(MessageSubjectTextBox != null)
                newMessage.Subject = MessageSubjectTextBox.Text;
			else if(DataSource != null)
                newMessage.Subject = DataSource is Conversation ? (((Conversation)DataSource).LastMessage).Subject : "";

			newMessage.Author = MessagingControlUtility.Instance().GetCurrentCSContext(this.Page).User;

            return newMessage;
        }


        /// <summary>
        /// internally save the actual data
        /// </summary>
        protected virtual Conversation SaveMessage(ConversationMessage message)
        {
            Conversation conversation = this.DataSource as Conversation;

            // Get the recipients
            List<User> recipients = null;
            // A new conversation sends to the users picked in the lookup box, while a reply sends
            // to a copy of the existing participants. With neither available, the list is empty.
            if (MessageRecipientsUserLookUpTextBox != null && conversation == null)
                recipients = MessageRecipientsUserLookUpTextBox.SelectedUsers;
            else if (conversation != null)
            {
                recipients = new List<User>();
                foreach (User participant in conversation.Participants)
                    recipients.Add(participant);
            }
            else
                recipients = new List<User>();

            if (conversation == null)//if we arent replying to any conversation, create a new one and send the message to the users
                return message.SendTo(recipients.ToArray());
            else//reply to the specified conversation
            {
                // Before-commit sub forms run only on a reply. A new conversation goes straight to
                // SendTo.
                this.ExecuteSubFormsBeforeCommit(conversation);
                return message.ReplyTo(conversation);
			}
        }
    }
}
