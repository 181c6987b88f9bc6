/*
 * Supplies the forum group that PropertyComparisonBase compares against, loading the current group
 * for this control on first read and keeping it.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
    /// GroupPropertyComparison control.
	/// </summary>
	public class GroupPropertyComparison : PropertyComparisonBase
    {
        private Group _dataSource;

		#region Control Properties

        /// <summary>
        /// Gets or sets the DataSource property
        /// </summary>
        /// <value></value>
        public override object DataSource
        {
            get 
            {
                // While the cache is null, each read repeats the lookup until it yields a group.
                if(_dataSource == null)
                {
                    _dataSource = ForumControlUtility.Instance().GetCurrentGroup(this);
                }
                return _dataSource;
            }
            set
            {
            	// Accepts only a Group whose ApplicationType is Forum. A group of another
            	// application raises InvalidCastException with its own message, and null or any
            	// other type raises the general one.
            	if(value is Group)
            	{
                    Group group = (Group)value;
                    if (group.ApplicationType == ApplicationType.Forum)
                    {
                        _dataSource = group;
                    }
                    else
                        throw new InvalidCastException("DataSource must be a valid Group object with an ApplicationType of Forum");
            	}
				else
                    throw new InvalidCastException("DataSource must be a valid Group object");
            }
        }
		#endregion
	}
}
