using System;

using CommunityServer.Controls;

using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Control to test the value of the supplied property of the supplied Thread using the operator specified in the Op-Code selection
    /// </summary>
    public class ThreadPropertyValueComparison : CommunityServer.Controls.PropertyValueComparisonBase
    {
        #region Private Variables
        /// <summary>
        /// Loaded lazily from the surrounding thread when no DataSource is set explicitly.
        /// </summary>
        private Thread _dataSource = null;
        #endregion

        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = ForumControlUtility.Instance().GetCurrentThread(this);

                return _dataSource;
            }
            // Only a Thread is accepted; any other value, null included, throws, so a set
            // DataSource is never null.
            set
            {
                if (value is Thread)
                    _dataSource = (Thread)value;
                else
                    throw new InvalidCastException("DataSource must be a valid Thread object");
            }
        }
    }
}
