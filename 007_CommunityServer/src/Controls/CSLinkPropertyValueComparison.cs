/*
 * Supplies the CSLink that a property-value comparison tests. It is either assigned directly or
 * found from the control's context on first read and then cached. Assigning anything that is not a
 * CSLink, null included, throws.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class CSLinkPropertyValueComparison : PropertyValueComparisonBase
    {
        private CSLink _link;

        public override object DataSource
        {
            get
            {
                if (_link == null)
                {
                    _link = CSControlUtility.Instance().GetCurrent<CSLink>(this);
                }

                return _link;
            }
            set
            {
                if (value is CSLink )
                    _link = value as CSLink;
                else
                    throw new InvalidCastException("DataSource must be a valid CSLink object");
            }
        }
    }
}
