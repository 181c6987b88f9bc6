using CommunityServer.Hubs.Components;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Hubs.Controls
{
    /// <summary>
    /// GroupPropertyComparison can evaluate whether a property of the current Group (or its ApplicationType) is true or false.
    /// </summary>
    public class GroupPropertyComparison : PropertyComparisonBase
    {
        Group _dataSource = null;

        /// <summary>
        /// Gets or sets the DataSource of the control. Rarely is this property set directly. By default (if not set manually), 
        /// the datasource is the current Group for this control.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                {
                    _dataSource = HubControlUtility.Instance().GetCurrentGroup(this);
                }

                return _dataSource;
            }

            set
            {
                if (value is Group)
                {
                    Group group = (Group)value;
                    // Only groups of the hub application type are accepted; any other group,
                    // non-Group or null value throws.
                    if (group.ApplicationType == ApplicationType.HubGroup)
                    {
                        _dataSource = group;
                    }
                    else
                    {
                        throw new System.InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Hub");
                    }
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid Group object");
                }
            }
        }
    }
}
