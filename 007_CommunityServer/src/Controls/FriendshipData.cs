namespace CommunityServer.Controls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using CommunityServer.Components;

    /// <summary>
    /// Provides an implementation of CSPageBase.DataBind for Friendships
    /// </summary>
    public class FriendshipData : ObjectDataBase
    {
        /// <summary>
        /// Friendship containing the currently displayed data
        /// </summary>
        private Friendship _friendship;

        /// <summary>
        /// Friendship containing the currently displayed data
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_friendship == null)
                    _friendship = CSControlUtility.Instance().GetCurrentFriendship(this);
                return (object)_friendship;
            }
            set
            {
                if (value is Friendship)
                    _friendship = value as Friendship;
                else
                    throw new InvalidCastException("DataSource must be a valid Friendship object");
            }
        }

        public override void DataBind()
        {
            base.DataBind();
            if (CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
                this.AutomatedVisible = false;
        }

        /// <summary>
        /// No HyperLink is available
        /// </summary>
        /// <returns>Null</returns>
        protected override HyperLink GetHyperLink()
        {
            return null;
        }

    }
}
