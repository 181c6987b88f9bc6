using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using CommunityServer.Hubs.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls 
{
    /// <summary>
    /// Evaluates whether the current user is a friend of the given user.
    /// </summary>
    public class IsFriendCondition : ConditionBase
    {
        private User _dataSource = null;

        /// <summary>
        /// Gets or sets the DataSource of the control. Rarely is this property set directly. By default (if not set manually), 
        /// the datasource is the current User for this control.
        /// </summary>
        public virtual object DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    // Used when no user was assigned; null means the condition is false.
                    _dataSource = CSControlUtility.Instance().GetCurrentUser(this);
                }

                return _dataSource;
            }

            set
            {
                if (value is User)
                {
                    _dataSource = (User)value;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid User object");
                }
            }
        }

        /// <summary>
        /// Evaluate culture properties, call the EvaluateResult hook, 
        /// and return the result which combines all provided RuleBases.
        /// </summary>
        /// <value><c>true</c> if result; otherwise, <c>false</c>.</value>
        public override bool Result
        {
            get
            {
                if (this.DataSource == null)
                {
                    return false;
                }

                // The friendship looked up is from the current viewer to the data source user.
                Friendship friendship = Friendships.GetFriendship(
                    CSControlUtility.Instance().GetCurrentCSContext(Page).User.UserID,
                    ((User)this.DataSource).UserID
                );

                // Accepted always counts; Pending counts only when IncludePending is set.
                return friendship != null && (friendship.FriendshipState == FriendshipState.Accepted || (this.IncludePending && friendship.FriendshipState == FriendshipState.Pending));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [include pending].
        /// </summary>
        /// <value><c>true</c> if [include pending]; otherwise, <c>false</c>.</value>
        public bool IncludePending
        {
            get
            {
                object include = this.ViewState["IncludePending"];
                // Defaults to false when never set.
                return include != null && (bool)include;
            }

            set
            {
                this.ViewState["IncludePending"] = value;
            }
        }
    }
}
