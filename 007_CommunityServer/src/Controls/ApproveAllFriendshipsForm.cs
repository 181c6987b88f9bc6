/*
 * Form control whose button approves every pending friendship request sent to the signed-in user,
 * then runs any configured success actions. The button is looked up by its configured ID when
 * child controls are attached, and a missing button throws. DataBind clears AutomatedVisible for
 * anonymous users. The success actions are kept as a child control. DataSource falls back to the
 * current friendship from the page context when none has been assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ApproveAllFriendshipsForm : WrappedFormBase
	{
		private IButton ApproveAllButton;
		/// <summary>
		/// Cached friendship. Once it is set, DataSource returns it without another context lookup.
		/// </summary>
		private Friendship _friendship;

		public string ApproveAllButtonId
		{
			get { return ViewState["ApproveAllButtonId"] as string ?? String.Empty; }
			set { ViewState["ApproveAllButtonId"] = value; }
		}

		public override object DataSource
		{
			get
			{
				if (_friendship == null)
				{	_friendship = CSControlUtility.Instance().GetCurrentFriendship(this); }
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

		private Actions _successActions;
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[Description("Defines the actions to take when the button is clicked and the action occurs successfully")]
		[Browsable(false), DefaultValue(null)]
		public virtual Actions SuccessActions
		{
			get { return this._successActions; }
			set
			{
				// Removing the old actions first means a replaced value does not stay in the
				// Controls collection next to the new one.
				if (this._successActions != null)
				{
					this.Controls.Remove(this._successActions);
				}

				this._successActions = value;
				if (this._successActions != null)
				{
					this.Controls.Add(this._successActions);
				}
			}
		}


		protected override void AddPropertyControls()
		{
			// Puts the success actions back among the children when property controls are added,
			// so they remain part of the control tree after it is built.
			if (this.SuccessActions != null)
			{
				this.Controls.Add(this.SuccessActions);
			}

			base.AddPropertyControls();
		}

		protected override void AttachChildControls()
		{

			// The button ID comes from view state. An unset ID is passed as an empty string.
			this.ApproveAllButton = CSControlUtility.Instance().FindButtonControl(this, this.ApproveAllButtonId);
			if (this.ApproveAllButton == null)
			{
				throw new InvalidOperationException("You must have a valid ApproveAll button to render an ApproveAllFriendshipsForm");
			}

			this.ApproveAllButton.Click += ApproveAllButton_Click;
		}

		public override void DataBind()
		{
			base.DataBind();

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);
			User user = context.User;

			if (user.IsAnonymous)
				this.AutomatedVisible = false;
		}

		private void ApproveAllButton_Click(object sender, EventArgs e)
		{
			// Stops without approving anything when page validation failed or the form's own
			// IsValid check fails. Page validation is only checked when the button causes
			// validation.
			if ((this.ApproveAllButton.CausesValidation && !this.Page.IsValid) || !this.IsValid())
			{ return; }

			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

			User user = context.User;
			CommunityServer.Components.FriendshipQuery fq = new CommunityServer.Components.FriendshipQuery();
			fq.RequesteeUserId = user.UserID;
			// A single page of up to 9999 pending requests addressed to this user is fetched.
			fq.PageSize = 9999;
			fq.State = FriendshipState.Pending;

			FriendshipCollection fc = Friendships.GetFriendships(fq);

			if (fc != null && fc.Count > 0)
			{
				foreach(Friendship item in fc)
				{
					// Skips any entry the user sent to themselves, so only requests from other
					// users are approved.
					if (item.RequestorID != user.UserID)
					{
						Friendships.ApproveFriendship(user.UserID, item.RequestorID);
					}
				}
			}

			if (this.SuccessActions != null)
			{
				// Passes the DataSource, which loads the current friendship from the page context
				// if none was assigned.
				this.SuccessActions.Execute(this, this.DataSource);
			}
		}
	}
}
