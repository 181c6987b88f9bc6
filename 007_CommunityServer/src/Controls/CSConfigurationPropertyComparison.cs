/*
 * Supplies the site configuration as the data source that the inherited property comparison
 * evaluates. The getter loads the current context's configuration on first read and caches it in
 * the field, and the setter lets a caller supply a configuration instead.
 */
using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Controls
{
   /// <summary>
    /// A PropertyComparisonBase for the site configuration.
    /// </summary>
    public class CSConfigurationPropertyComparison : PropertyComparisonBase
    {
        /// <summary>
        /// The site configuration
        /// </summary>
        private CSConfiguration _dataSource;

        /// <summary>
        /// The site configuration
        /// </summary>
        public override object DataSource
        {
            get
            {
                // A configuration assigned through the setter is kept, and the context lookup is
                // skipped.
                if (_dataSource == null)
                {
                    _dataSource = CSControlUtility.Instance().GetCurrentCSContext(this.Page).Config;
                }
                return _dataSource;
            }
            set
            {
                if (value is CSConfiguration)
                {
                    _dataSource = (CSConfiguration)value;
                }
                else
                {
                    // Null and any non-CSConfiguration value are rejected, so the cached
                    // configuration can be replaced but never cleared.
                    throw new InvalidCastException(
                        "DataSource must be a valid CSConfiguration object");
                }
            }
        }

    }
}
