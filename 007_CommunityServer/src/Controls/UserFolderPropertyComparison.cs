/*
 * A property comparison control whose data source is a UserFolder. On first read, the getter
 * fetches the current folder for this control from CSControlUtility and caches it. The setter
 * accepts only a UserFolder.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Valbeto.Glow;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class UserFolderPropertyComparison : PropertyComparisonBase
    {
        private UserFolder _userFolder;

        public override object DataSource
        {
            get
            {
                if (_userFolder == null)
                {
                    // A null result is not cached, so each later read repeats the lookup.
                    _userFolder = CSControlUtility.Instance().GetCurrentUserFolder(this);
                }

                return _userFolder;
            }
            set
            {
                // Null fails the type test too, so assigning null throws InvalidCastException.
                if(value is UserFolder)
                {
                    _userFolder = (value as UserFolder);
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid UserFolder object");
                }
            }
        }
    }
}
