using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Removes a friendship for the current user and whatever they're to and from status is in.
	/// </summary>
	/// <example>
	/// <CSControl:FriendshipData runat="server" isusersubcontrol="False" id="FriendshipData1" >
	///     <ContentTemplate>
	///         <CSControl:DeleteFriendshipForm runat="server">
	///             <CSControl:LinkButton id="DeleteButton1" CssClass="CommandPanelLink" resourcename="Delete" TooltipResourceName="Forum_CommandPanel_ThreadDelete" ResourceAppendColon="false" DefaultIconUrl="~/Utility/Icons/delete.gif" runat="server" />
	///         </CSControl:DeleteFriendshipForm>
	///       </ContentTemplate>
	/// </CSControl:FriendshipData>
	/// </example>
	public class DeleteFriendshipForm : WrappedFormBase
	{
		private IButton DeleteButton;
		private Friendship _friendship = null;
		private Actions _successActions = null;

        /// <summary>
		/// Gets or sets the control id to utilize for the delete button
		/// </summary>
		public string DeleteButtonId
		{
			get { return (string)ViewState["DeleteButtonId"] ?? string.Empty; }
			set { ViewState["DeleteButtonId"] = value; }
		}

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_friendship == null)
                {
                    // Loaded lazily from the surrounding context; null hides the form and makes a
                    // click do nothing.
                    _friendship = CSControlUtility.Instance().GetCurrentFriendship(this);
                }

                return _friendship;
            }
            set
            {
                if (value is Friendship)
                {
                    _friendship = value as Friendship;
                    return;
                }

                throw new InvalidCastException("DataSource must be a valid Friendship object");
            }
        }

        /// <summary>
        /// Gets or sets the actions to take when the button is clicked and the action occurs successfully
        /// </summary>
        [Browsable(false),
        Description("Defines the actions to take when the button is clicked and the action occurs successfully"),
        DefaultValue(null),
        PersistenceMode(PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
		{
			get {return _successActions;}
			set
			{
				if(_successActions != null)
					Controls.Remove(_successActions);

				_successActions = value;

				if(_successActions != null)
					Controls.Add(_successActions);
			}
		}

        /// <summary>
        /// Controls utilized ValidationGroups must be the first child control(s) in the controls collection. All other controls will be inserted before these, due to the "dialog" nature of the CommunityServer.Controls.BalloonBox() form
        /// </summary>
        protected override void AddPropertyControls()
        {
            // Added before the base property controls so the validation-group controls keep their
            // required position.
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        /// <summary>
        /// Attaches child controls to events, etc.
        /// </summary>
        protected override void AttachChildControls()
        {
			DeleteButton = CSControlUtility.Instance().FindButtonControl(this, this.DeleteButtonId);

            if (DeleteButton == null)
                throw new InvalidOperationException("You must have a valid Delete button to render a DeleteFriendshipForm");

			DeleteButton.Click += new EventHandler(DeleteButton_Click);
        }

		/// <summary>
		/// Binds to the data provided
		/// </summary>
		public override void DataBind()
		{
			base.DataBind ();

			Friendship friendship = DataSource as Friendship;
			if(friendship == null)
			{
				AutomatedVisible = false;
				return;
			}

			User currentUser = CSControlUtility.Instance().GetCurrentCSContext(Page).User;

			// if we're either the requestor or requesteee of an Accepted Friendship, or just the
			// requestor in any other state, we are allowed to delete the friendship
			if((friendship.FriendshipState == FriendshipState.Accepted) && (friendship.RequesteeID != currentUser.UserID) && (friendship.RequestorID != currentUser.UserID) ||
                (friendship.FriendshipState != FriendshipState.Accepted) && friendship.RequestorID != currentUser.UserID)
			{
                AutomatedVisible = false;
			}
		}

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Unlike the file and folder forms, the permission rule from DataBind is not repeated
            // here; only IsValid and page validation gate the delete.
            if ((DeleteButton.CausesValidation && !this.Page.IsValid) || (!IsValid()))
                return;

            Friendship friendship = DataSource as Friendship;
            if (friendship == null)
                return;

            Friendships.DeleteFriendship(friendship);

            // Actions receive the friendship that was just deleted, taken from the cached data
            // source.
            if (SuccessActions != null)
                SuccessActions.Execute(this, DataSource);
        }
	}
}
