/*
 * Supplies the current user file as the data source for the inherited property value comparison.
 * It is looked up from this control's context on first read and cached until a UserFile is
 * assigned.
 */
using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A PropertyValueComparisonBase for user file
    /// </summary>
    public class UserFilePropertyValueComparison : PropertyValueComparisonBase
    {
        /// <summary>
        /// The user file
        /// </summary>
        private UserFile _userFile;

        /// <summary>
        /// The user file
        /// </summary>
        public override object DataSource
        {
            get
            {
                // A null lookup result is not cached, so each read repeats the lookup until a file
                // is found.
                if (_userFile == null)
                    _userFile = CSControlUtility.Instance().GetCurrentUserFile(this);

                return _userFile;
            }
            set
            {
                if (value is UserFile)
                {
                    _userFile = value as UserFile;
                }
                else
                {
                    throw new InvalidCastException(
                        "DataSource must be a valid UserFile object");
                }
            }
        }

    }
}
