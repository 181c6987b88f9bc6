using System;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class RequestFriendshipForm : WrappedFormBase
	{
		private Editor MessageEditor;
		private IButton SubmitButton;
		private Actions _successActions = null;
		private Actions _failureActions = null;
		
		private User _user;
		
		#region Public Members

		/// <summary>
		/// The be output under the &lt;FormId&gt; XML tag
		/// </summary>
		public string SubFormIds
		{
			get { return InternalSubFormIds; }
			set { InternalSubFormIds = value; }
		}


		/// <summary>
		/// The actions to take when the user is requested successfully.
		/// </summary>
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Defines the actions to take when the user is requested successfully")]
		public virtual Actions SuccessActions
		{
			get
			{
				return _successActions;
			}
			set
			{
				// The previous actions control is removed before the new one is added so the
				// control tree never holds two copies.
				if (_successActions != null)
				{
					this.Controls.Remove(_successActions);
				}
				_successActions = value;
				if (_successActions != null)
					this.Controls.Add(_successActions);
			}
		}

		/// <summary>
		/// Defines the actions to take when the user request fails
		/// </summary>
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Defines the actions to take when the user request fails")]
		public virtual Actions FailureActions
		{
			get
			{
				return _failureActions;
			}
			set
			{
				if (_failureActions != null)
				{
					this.Controls.Remove(_failureActions);
				}
				_failureActions = value;
				if (_failureActions != null)
					this.Controls.Add(_failureActions);
			}
		}

		/// <summary>
		/// The editor to be used as the message editor
		/// </summary>
		public string MessageEditorId
		{
			get { return (string)ViewState["MessageEditorId"] ?? string.Empty; }
			set	{ ViewState["MessageEditorId"] = value; }
		}

		/// <summary>
		/// The submit button which drives the action.
		/// </summary>
		public string SubmitButtonId
		{
			get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
			set	{ ViewState["SubmitButtonId"] = value; }
		}

		public override object DataSource
		{
			get
			{
				if (_user == null)
				{
					_user = CSControlUtility.Instance().GetCurrentUser(this);
				}
				return _user;
			}
			set
			{
				if (value is User)
					_user = value as User;
				else
					throw new InvalidCastException("DataSource must be a valid User object");
			}
		}
		#endregion

		protected override void AddPropertyControls()
		{
			// Actions are added again here, which keeps them in the tree after the child controls
			// are rebuilt.
			if (SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}
			if (FailureActions != null)
			{
				Controls.Add(FailureActions);
			}

			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			MessageEditor = CSControlUtility.Instance().FindControl(this, MessageEditorId) as Editor;
			SubmitButton = CSControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
			// Both controls are required; a missing or mistyped id fails loudly instead of
			// rendering a form that can never submit.
			if (MessageEditor == null || SubmitButton == null)
			{
				throw new InvalidOperationException("MessageEditorId and SubmitButtonId must represent valid controls to render the FriendRequestForm");
			}
			SubmitButton.Click += new EventHandler(SubmitButton_Click);
		}


		public override void DataBind()
		{
			base.DataBind();

			CSContext cntx = CSControlUtility.Instance().GetCurrentCSContext(Page);
			User accessingUser = cntx.User;
			User targetUser = this.DataSource as User;

			// Make sure the user can't friend themselves.
			// Also requires that they are logged in
			if (DataSource == null
				|| accessingUser.IsAnonymous
				|| (targetUser != null && targetUser.UserID == accessingUser.UserID))
			{
				this.AutomatedVisible = false;
				return;
			}

			SiteSettings settings = CSContext.Current.SiteSettings;

			// The default message is written only on the first request so that text typed by the
			// visitor survives a postback.
			if (MessageEditor != null && !Page.IsPostBack)
			{
				MessageEditor.Text = settings.DefaultFriendRequestMessage;
			}

			// When no message is required the request is sent during data binding itself, without
			// waiting for a button click.
			if (settings.RequireFriendRequestMessage == false)
			{
				// Perform the friend request if Friend Requests
				// don't require friend request message.
				this.ProcessFriendRequest();
			}
		}



		private void SubmitButton_Click(object sender, EventArgs e)
		{
			// When the button validates, the page validators must pass; IsValid is checked again
			// below in any case.
			if (SubmitButton.CausesValidation == false || Page.IsValid)
			{
				// In the event that prior form controls didn't query Page.IsValid,
				// do so now to ensure that this form doesn't process something it shouldn't.
				if (IsValid() == false)
					return;

				ProcessFriendRequest();
			}
		}

		private void ProcessFriendRequest()
		{

			// Bail early if this form isn't in a valid state to evaluate itself
			if(IsValid() == false)
				return;

			User targetUser = DataSource as User;
			if (targetUser == null)  // targetUser shouldn't really ever be null
				return;

			CSContext cntx = CSControlUtility.Instance().GetCurrentCSContext(Page);

			// Sub-forms run before the friendship is stored, and the after-commit sub-forms run
			// only when it succeeds.
			this.ExecuteSubFormsBeforeCommit(targetUser);
			
			// Create the friend request
			bool result = Friendships.RequestFriendship(cntx.User.UserID, targetUser.UserID, MessageEditor.Text);

			if (result == true)
			{
				ExecuteSubFormsAfterCommit(targetUser);
				if (SuccessActions != null)
					SuccessActions.Execute(this, targetUser);
			}
			else
			{
				if (FailureActions != null)
					FailureActions.Execute(this, targetUser);
			}

		}

		/// <summary>
		/// Evaluates if this form is valid and can be executed.
		/// </summary>
		public override bool IsValid()
		{
			User targetUser = DataSource as User;
			if (targetUser == null)  // targetUser shouldn't really ever be null
				return false;

			// Bail early if request is anonymous
			CSContext cntx = CSControlUtility.Instance().GetCurrentCSContext(Page);
			// Authentication is checked here too, because ProcessFriendRequest can be reached from
			// DataBind without a click.
			if (!cntx.IsAuthenticated)
				return false;

			return base.IsValid();
		}
	}
}
