using System;
using CommunityServer.Controls;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// <para>
    /// Renders content based on the a check against the <see cref="Group"/> associated with
    /// the current context - either the Group object was provided by the ancestor <see cref="IMultiDataBindable"/>
    /// object as <see cref="DataSource"/>.
    /// </para>
    /// </summary>
    [ParseChildren(false)]
    public class GroupPropertyValueComparison : PropertyValueComparisonBase
    {
        private Group _dataSource = null;

        #region Public Properties
        /// <summary>
        /// Gets or sets the <see cref="Group"/> on which to perform the comparison.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Resolves the group from the current context when none was assigned. A null
                // result is looked up again on each access.
                if (_dataSource == null)
                {
                    _dataSource = ForumControlUtility.Instance().GetCurrentGroup(this);
                }
                
                return _dataSource;
            }
            set
            {
                if (value is Group)
                {
                    Group group = (Group)value;
                    // Only forum groups are accepted. Groups from other applications are rejected
                    // even though they are valid Group objects.
                    if (group.ApplicationType == ApplicationType.Forum)
                    {
                        _dataSource = group;
                    }
                    else
                    {
                        throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Forum");
                    }
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid Group object");
                }
            }
        }
        #endregion

    }
}
