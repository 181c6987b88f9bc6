/*
 * Supplies the Friendship that a property-value comparison tests. It is either assigned directly
 * or taken from the current context on first read and then cached. Assigning anything that is not
 * a Friendship, null included, throws InvalidCastException.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class FriendshipPropertyValueComparison : PropertyValueComparisonBase
    {
        private Friendship _friendship;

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
                if (value is Friendship )
                    _friendship = value as Friendship;
                else
                    throw new InvalidCastException("DataSource must be a valid Friendship object");
            }
        }
    }
}
