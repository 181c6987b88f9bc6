using System;
using System.Security.Principal;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Configuration;
using System.Web.UI;
using System.ComponentModel;


namespace CommunityServer.Controls
{
	public class RejectFriendshipForm : WrappedFormBase
	{
		private IButton RejectButton;
		private Friendship _friendship;
		private Actions _successActions = null;
		
		#region Public Members

		/// <summary>
		/// The name of the button to be used with this control.
		/// </summary>
		public string RejectButtonId
		{
			get
			{
				return (string)ViewState["RejectButtonId"] ?? string.Empty;
			}
			set
			{
				ViewState["RejectButtonId"] = value;
			}
		}

		public override object DataSource
		{
			get
			{
				if (_friendship == null)
				{
					_friendship = CSControlUtility.Instance().GetCurrentFriendship(this);
				}
				return _friendship;
			}
			set
			{
				if (value is Friendship)
					_friendship = value as Friendship;
				else
					throw new InvalidCastException("DataSource must be a valid Friendship object");
			}
		}
		#endregion

		/// <summary>
		/// The actions to take when the button is clicked and the friendship is rejected successfully.
		/// </summary>
		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		[Description("Defines the actions to take when the button is clicked and the action occurs successfully")]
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
					this.Controls.Remove(_successActions);
				}
				_successActions = value;
				if (_successActions != null)
					this.Controls.Add(_successActions);
			}
		}

		protected override void AddPropertyControls()
		{
			if (SuccessActions != null)
			{
				Controls.Add(SuccessActions);
			}
			
			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{
			RejectButton = CSControlUtility.Instance().FindButtonControl(this, RejectButtonId);
			// Without the reject button there is nothing to drive the rejection, so an absent id
			// is treated as a configuration error.
			if (RejectButton == null)
			{
				throw new InvalidOperationException("You must have a valid Reject button to render a RejectFriendshipForm");
			}
			RejectButton.Click += new EventHandler(RejectButton_Click);
		}

		public override void DataBind()
		{
			base.DataBind();

			Friendship friendship = this.DataSource as Friendship;
			if (friendship == null)
			{
				// Can't do anything if this isn't a valid friendship object.
				this.AutomatedVisible = false;
				return;
			}

			CSContext cntx = CSControlUtility.Instance().GetCurrentCSContext(Page);

			User accessingUser = cntx.User;

			// Only the person who received the request may reject it, and only while it is still
			// pending.
			if (friendship.RequesteeID != accessingUser.UserID || friendship.FriendshipState != FriendshipState.Pending)
			{
				AutomatedVisible = false;
			}
		}


		private void RejectButton_Click(object sender, EventArgs e)
		{
			// Runs only when the button skips validation or the page validators pass.
			if (RejectButton.CausesValidation == false || Page.IsValid)
			{ 
				// In the event that prior form controls didn't query Page.IsValid,
				// do so now to ensure that this form doesn't process something it shouldn't.
				if (IsValid() == false)
					return;

				Friendship friendship = DataSource as Friendship;
				if (friendship == null)
					return;
			
				// No result is returned, so the success actions run after every call that does not
				// throw.
				Friendships.RejectFriendship(friendship);

				if (SuccessActions != null)
					SuccessActions.Execute(this, DataSource);
			
			}
		}
	}
}
