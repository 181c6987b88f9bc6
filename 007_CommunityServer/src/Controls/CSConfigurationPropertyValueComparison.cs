/*
 * Gives a property-value comparison the current site configuration as its data source. The
 * configuration is read from the request context on the first DataSource read and cached after
 * that. An assigned value must be a CSConfiguration.
 */
using System;
using System.Web;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
    public class CSConfigurationPropertyValueComparison : PropertyValueComparisonBase
    {
        private CSConfiguration _dataSource;

        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = CSControlUtility.Instance().GetCurrentCSContext(Page).Config;
                return _dataSource;
            }
            // Null throws as well, so the cache cannot be reset through the setter.
            set
            {
                if (value is CSConfiguration)
                    _dataSource = (CSConfiguration)value;
                else
                    throw new InvalidCastException("DataSource must be a valid CSConfiguration object");
            }
        }
    }
}
