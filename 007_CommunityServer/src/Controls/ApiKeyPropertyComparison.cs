using System;
using System.Web.UI;

using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Compares an API key property
    /// </summary>
    public class ApiKeyPropertyComparison : PropertyComparisonBase
    {
        /// <summary>
        /// Cached API key. The getter falls back to the current request's key while this field is
        /// null.
        /// </summary>
        private ApiKey _dataSource;
        /// <summary>
        /// Gets or sets the data source object that supports the server control.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = CSControlUtility.Instance().GetCurrentApiKey(this);

                return _dataSource;
            }
            set
            {
                // Only an ApiKey is accepted. Null throws rather than resetting to the current
                // key.
                if (value is ApiKey)
                    _dataSource = (ApiKey)value;
                else
                    throw new InvalidCastException("DataSource must be a valid ApiKey object");
            }
        }

    }
}
