/*
 * Supplies the current request's CSContext as the data source for the inherited property
 * comparison. It resolves the context lazily from the page on first read and caches it, and
 * assignments accept only a CSContext.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class CSContextPropertyValueComparison : PropertyValueComparisonBase
    {
        private CSContext _csContext;

        public override object DataSource
        {
            get
            {
                if (_csContext == null)
                    _csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

                return _csContext;
            }
            set
            {
                if (value is CSContext)
                    _csContext = (CSContext)value;
                else
                    throw new InvalidCastException("DataSource must be a valid CSContext object");
            }
        }
    }
}
