/*
 * Provides the group property comparison control for file gallery groups. It reads the current
 * group from the request by default, and a group can be assigned only if it belongs to the
 * FileGallery application.
 */
namespace CommunityServer.Files.Controls
{
    using CommunityServer.Components;
    using CommunityServer.Controls;
    using System;
    using System.Web.UI;

    public class GroupPropertyComparison : CommunityServer.Controls.GroupPropertyComparison
    {
        private Group _dataSource;

        public override object DataSource
        {
            get
            {
                if (this._dataSource == null)
                {
                    this._dataSource = FileControlUtility.Instance().GetCurrentGroup(this);
                }
                return this._dataSource;
            }
            set
            {
                // Two checks run in order: the value must be a Group, then its ApplicationType
                // must be FileGallery. Each failure throws its own InvalidCastException.
                if (value is Group)
                {
                    Group tempGroup = (Group)value;
                    if (tempGroup.ApplicationType == ApplicationType.FileGallery)
                    {
                        this._dataSource = tempGroup;
                        return;
                    }
                    else
                        throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of FileGallery");
                }
                else
                    throw new InvalidCastException("DataSource must be a valid Group object");
            }
        }
    }
}
