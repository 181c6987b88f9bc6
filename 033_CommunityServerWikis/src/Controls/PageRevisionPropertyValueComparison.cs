using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
    /// <summary>
    /// A control that allows you to apply simple comparison logic to a page revision property in a Wiki application
    /// </summary>
    public class PageRevisionPropertyValueComparison : PropertyValueComparisonBase
    {
        private PageRevision _dataSource;

        #region Overrides

        public override object DataSource
        {
            get
            {
                // Resolved from the current context only when no revision was assigned; after that
                // the value stays cached.
                if (_dataSource == null)
                    _dataSource = WikiControlUtility.Instance().GetCurrentPageRevision(this);

                return _dataSource;
            }
            set
            {
                // Anything other than a PageRevision, null included, throws.
                if (value is PageRevision)
                    _dataSource = (PageRevision)value;
                else
                    throw new InvalidCastException("DataSource must be a valid Wiki PageRevision object");
            }
        }

        #endregion
    }
}
