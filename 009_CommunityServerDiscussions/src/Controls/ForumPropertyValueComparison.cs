using System;

using CommunityServer.Controls;

using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Control to test the value of the supplied property of the supplied Forum using the operator specified in the Op-Code selection
    /// </summary>
    public class ForumPropertyValueComparison : CommunityServer.Controls.PropertyValueComparisonBase
    {
        #region Private Variables
        /// <summary>
        /// Loaded lazily from the surrounding forum when no DataSource is set explicitly.
        /// </summary>
        private Forum _dataSource = null;
        #endregion

        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = ForumControlUtility.Instance().GetCurrentForum(this);

                return _dataSource;
            }
            // Only a Forum is accepted; any other value, null included, throws, so a set
            // DataSource is never null.
            set
            {
                if (value is Forum)
                    _dataSource = (Forum)value;
                else
                    throw new InvalidCastException("DataSource must be a valid Forum object");
            }
        }
    }
}
