/*
 * Supplies the IPager that a property-value comparison tests. It is either assigned directly or
 * found from the control's context on first read and then cached. Any value that is not an IPager,
 * null included, throws.
 */
using System;

namespace CommunityServer.Controls
{
    public class PagerDataPropertyValueComparison : PropertyValueComparisonBase
    {
        private IPager _pager;

        public override object DataSource
        {
            get
            {
                if (_pager == null)
                {
                    _pager = CSControlUtility.Instance().GetCurrent<IPager>(this);
                }

                return _pager;
            }
            set
            {
                if (value is IPager )
                    _pager = value as IPager;
                else
                    throw new InvalidCastException("DataSource must be a valid IPager object");
            }
        }
    }
}
