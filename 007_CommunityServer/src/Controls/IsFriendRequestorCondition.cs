using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Checks to see if the requestor is a friend of the current user in the current data source
    /// </summary>
    /// <example>
    /// <CSControl:FriendshipData runat="server"/>
    /// <CSControl:If runat="server">
    ///     <ConditionTemplate>
    ///         <CSControl:IsFriendRequestor runat="server"/>
    ///     </ConditionTemplate>
    ///     <TrueTemplate>
    ///         <CSControl:FriendshipData runat="server">
    ///             <ContentTemplate>
    ///                 <h2 class="PageTitle"><CommunityServer:Text ResourceName="Friendship_Confirm" runat="server" /></h2>
    ///                 <p><CommunityServer:Text ResourceName="Friendship_Confirm_Description" runat="server" /></p>
    ///                 <CSControl:ConfirmFriendshipForm cssclass="FormatDefault" SuccessUrl='%# FormatUrl("friend_confirm_redirect", ((Friendship)Container.DataItem).RequestorUsername) %>' runat="server">
    ///                     <div class="Form">
    ///                         <div class="FieldStyle">
    ///                             <CSControl:Button id="ConfirmButton" cssclass="CommandPanelLink" Text='<%# GetResourceString("ConfirmFriend") %>' runat="server" />
    ///                             <CSControl:Button id="IgnoreButton" cssclass="CommandPanelLink" Text='<%# GetResourceString("CancelConfirmFriend") %>' runat="server" />
    ///                         </div>
    ///                     </div>
    ///                 </CSControl:ConfirmFriendshipForm>
    ///                 <CSControl:LinkButton id="LinkButton1" CssClass="CommandPanelLink" resourcename="Delete" TooltipResourceName="Forum_CommandPanel_ThreadDelete" ResourceAppendColon="false" DefaultIconUrl="~/Utility/Icons/delete.gif" runat="server" />
    ///                 <br/>
    ///             </ContentTemplate>
    ///         </CSControl:FriendshipData>
    ///     </TrueTemplate>
    /// </CSControl:If>
    /// </example>
    public class IsFriendRequestorCondition : ConditionBase
    {
        private Friendship _friendship;

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public virtual object DataSource
        {
            get
            {
                if (_friendship == null)
                {
                    // Loaded lazily from the surrounding context; it may stay null, which makes
                    // Result false.
                    _friendship = CSControlUtility.Instance().GetCurrentFriendship(this);
                }

                return _friendship;
            }
            set
            {
                // Any non-Friendship value, including null, throws rather than clearing the
                // source.
                if (value is Friendship)
                {
                    _friendship = value as Friendship;
                    return;
                }

                throw new InvalidCastException("DataSource must be a valid Friendship object");
            }
        }

        /// <summary>
        /// Gets the result of the evaluation to the  comparison type provided
        /// </summary>
        public override bool Result
        {
            get
            {
                Friendship friendship = DataSource as Friendship;

                // No friendship means the user cannot be its requestor, so the condition is false
                // instead of throwing.
                if (friendship == null)
                {
                    return false;
                }

                // Compares against the requestor only; the requestee of the same friendship gets
                // false.
                return friendship.RequestorID == CSControlUtility.Instance().GetCurrentCSContext(this.Page).User.UserID;
            }
        }
    }
}
