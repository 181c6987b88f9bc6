/*
 * Shows an approve button for a pending friendship request and approves the request on click. The
 * friendship comes from DataSource, which falls back to the current friendship in the context.
 * DataBind hides the form unless the current user is the requestee and the request is still
 * pending. AttachChildControls must find the approve button. Its click approves the request with
 * the current user as requestee and then runs SuccessActions with the friendship.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CommunityServer;
using CommunityServer.Components;
using System.ComponentModel;

namespace CommunityServer.Controls
{
	public class ApproveFriendshipForm : WrappedFormBase
	{
        #region Private Properties

        private Actions _successActions;
		private IButton ApproveButton;
        private Friendship _friendship;

        #endregion

        #region Public Properties

        public String ApproveButtonId
        {
            get { return ViewState["ApproveButtonId"] as String ?? string.Empty; }
            set { ViewState["ApproveButtonId"] = value; }
        }

        #endregion

        #region IWrappedContainer

        public override Object DataSource
        {
            get
            {
                // The friendship is looked up once and cached; a friendship assigned through the
                // setter is used instead.
                if (_friendship == null)
                    _friendship = CSControlUtility.Instance().GetCurrentFriendship(this);
                return _friendship;
            }
            set
            {
                // Null fails the type test and throws, so the setter cannot clear the cached
                // friendship.
                if (value is Friendship)
                    _friendship = value as Friendship;
                else
                    throw new InvalidCastException("DataSource must be a valid Friendship object");
            }
        }

        #endregion

        #region Actions Proprties
        [DefaultValue(null)]
        [Browsable(false)]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [Description("Defines the actions to take when the button is clicked and the action occurs successfully")]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Only the current Actions object stays in Controls; replacing it removes the old one
            // first.
            set
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }
        #endregion

        #region Adding attribute controls

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);
            base.AddPropertyControls();
        }

        #endregion

        #region Page Life Cycle

		protected override void AttachChildControls()
		{
			ApproveButton = CSControlUtility.Instance().FindButtonControl(this, ApproveButtonId);

            // Without the approve button the control throws instead of rendering.
            if (ApproveButton == null)
                throw new InvalidOperationException("You must have a valid Approve button to render an ApproveFriendshipForm");

			ApproveButton.Click += ApproveButton_Click;
		}

        public override void DataBind()
        {
            base.DataBind();

            Friendship friendship = DataSource as Friendship;
            // With no friendship in scope the form is hidden.
            if (friendship == null)
            {
                AutomatedVisible = false;
                return;
            }

            User user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;

            // Example: a request from user 5 to user 9 in the Pending state shows the form only to
            // user 9. Once the request is no longer Pending, or for any other user, the form is
            // hidden.
            if (friendship.RequesteeID != user.UserID || friendship.FriendshipState != FriendshipState.Pending)
            {
                AutomatedVisible = false;
            }
        }
		#endregion

        #region Button Handler
		private void ApproveButton_Click(Object sender, EventArgs e)
		{
            if ((ApproveButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            Friendship friendship = DataSource as Friendship;
            if (friendship == null)
                return;

            User user = CSControlUtility.Instance().GetCurrentCSContext(Page).User;

            // The current user's ID goes in as the approving side and the request's RequestorID as
            // the other side.
            Friendships.ApproveFriendship(user.UserID, friendship.RequestorID);

            if (SuccessActions != null)
            {
                // Passes the same cached Friendship object that was read before the approval call.
                SuccessActions.Execute(this, DataSource);
            }
		}

		#endregion
	}
}
