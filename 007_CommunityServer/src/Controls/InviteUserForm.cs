using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Form that sends one invitation per e-mail address typed into a text box, running sub-form
	/// hooks around each save and success actions after all of them.
	/// </summary>
	public class InviteUserForm : WrappedFormBase
	{

		#region Child Controls

		private TextBox EmailTextBox;
		private TextBox MessageTextBox;
		private IButton SendButton;

		#endregion

		#region Sub Controls

		private Actions _successActions;
		/// <summary>
		/// Gets the SuccessActions control of the InviteUserForm class.
		/// </summary>
		[System.ComponentModel.Description("Defines the actions to take when the user is invited successfully")]
		[System.ComponentModel.Browsable(false)]
		[ PersistenceMode(PersistenceMode.InnerProperty)]
		[System.ComponentModel.DefaultValue((string)null)]
		public virtual Actions SuccessActions
		{
			get
			{
				return _successActions;
			}
			// Swaps the child control so the old actions never stay in the control tree alongside
			// the new ones.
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

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the IDs of the child controls.
		/// </summary>
		public string SubFormIds
		{
			get
			{
				return InternalSubFormIds;
			}
			set
			{
				InternalSubFormIds = value;
			}
		}

		/// <summary>
		/// Specifies the ID of the control that will contain the email list.  
		/// <para></para>
		/// The text box must exist within a container (e.g. Panel, Actions) within the control tree to be properly found.
		/// </summary>
		/// <remarks>required</remarks>
		public string EmailTextBoxId
		{
			get
			{
				return (ViewState["EmailTextBoxId"] == null) ? string.Empty : (string)ViewState["EmailTextBoxId"];
			}
			set
			{
				ViewState["EmailTextBoxId"] = value;
			}
		}

		/// <summary>
		/// Specifies the ID of the control that will contain the optional message.  
		/// <para></para>
		/// The text box must exist within a container (e.g. Panel, Actions) within the control tree to be properly found.
		/// </summary>
		public string MessageTextBoxId
		{
			get
			{
				return (ViewState["MessageTextBoxId"] == null) ? string.Empty : (string)ViewState["MessageTextBoxId"];
			}
			set
			{
				ViewState["MessageTextBoxId"] = value;
			}
		}

		/// <summary>
		/// Specifies the ID of the send email button.  
		/// <para></para>
		/// The button must exist within a container (e.g. Panel, Actions) within the control tree to be properly found.
		/// </summary>
		/// <remarks>required</remarks>
		public string SendButtonId
		{
			get
			{
				return (ViewState["SendButtonId"] == null) ? string.Empty : (string)ViewState["SendButtonId"];
			}
			set
			{
				ViewState["SendButtonId"] = value;
			}
		}

		#endregion

		#region Overrides		

		/// <summary>
		/// Success actions are re-added here so they are part of the tree before the base class
		/// adds its own property controls.
		/// </summary>
		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}
			base.AddPropertyControls();
		}

		/// <summary>
		/// The message box is optional, but the e-mail box and send button are required, and
		/// rendering fails fast when either ID does not resolve.
		/// </summary>
		protected override void AttachChildControls()
		{
			//get child references
			EmailTextBox = CSControlUtility.Instance().FindControl(this, EmailTextBoxId) as TextBox;
			MessageTextBox = CSControlUtility.Instance().FindControl(this, MessageTextBoxId) as TextBox;
			SendButton = CSControlUtility.Instance().FindButtonControl(this, SendButtonId);

			//ensure valid dependencies
			if (EmailTextBox == null || SendButton == null)
			{
				throw new InvalidOperationException("EmailTextBoxId and SendButtonId must be valid controls to render an InviteUserForm");
			}

			//attach handlers
			SendButton.Click += new EventHandler(SendButton_Click);
		}

		#endregion

		#region Event Handlers

		void SendButton_Click(object sender, EventArgs e)
		{
			// Page validation only counts when the button asks for it; the form's own IsValid
			// check always applies.
			if ((SendButton.CausesValidation && !Page.IsValid) || !IsValid())
			{
				return;
			}
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);

			//create an invitation for every specified email
			string[] emails = EmailTextBox.Text.Split(';');
			for (int i = 0; i < emails.Length; i++)
			{
				emails[i] = emails[i].Trim();
				if (!string.IsNullOrEmpty(emails[i]))
				{
					UserInvitation invite = new UserInvitation();
					invite.UserID = context.User.UserID;
					invite.Email = emails[i];
					invite.Message = (MessageTextBox != null) ? MessageTextBox.Text : string.Empty;
					invite.DateInvited = System.DateTime.Now;

					//fire before commit events
					ExecuteSubFormsBeforeCommit(invite);

					//save invitations
					UserInvitations.Create(invite);

					//fire after commit events
					ExecuteSubFormsAfterCommit(invite);
				}
			}

			//empty out the textbox
			EmailTextBox.Text = "";

			//fire success actions
			if (SuccessActions != null)
			{
				SuccessActions.Execute(this, DataSource);
			}
		}

		#endregion
	}
}
