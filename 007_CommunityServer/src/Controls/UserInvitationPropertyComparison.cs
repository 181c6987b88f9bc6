/*
 * Supplies the current user invitation as the data source for the inherited property comparison.
 * The getter looks the invitation up from the page on first read and caches it, and the setter
 * accepts only a UserInvitation.
 */
using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A PropertyComparisonBase for UserInvitation
    /// </summary>
    public class UserInvitationPropertyComparison : PropertyComparisonBase
    {
        /// <summary>
        /// The UserInvitation
        /// </summary>
        private CommunityServer.Components.UserInvitation _invitation = null;

        /// <summary>
        /// The UserInvitation
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_invitation == null)
                {
                    // The invitation is resolved from the Page; while it stays null, every read
                    // repeats this lookup.
                    _invitation = CSControlUtility.Instance().GetCurrentUserInvitation(Page);
                }

                return _invitation;
            }
            set
            {
                if (value is CommunityServer.Components.UserInvitation)
                {
                    // Null and any non-invitation value throw InvalidCastException.
                    _invitation = (CommunityServer.Components.UserInvitation)value;
                }
                else
                {
                    throw new InvalidCastException(
                        "DataSource must be a valid UserInvitation object");
                }
            }
        }

    }
}
