/*
 * Supplies the forum post that PropertyComparisonBase compares against. The getter loads the
 * current forum post for this control on first read and keeps it. The setter accepts only a
 * ForumPost and throws InvalidCastException for anything else.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
	/// <summary>
    /// Property Comparison for a Forum Post
	/// </summary>
	public class ForumPostPropertyComparison : PropertyComparisonBase
    {
        private ForumPost _dataSource;

		#region Control Properties

        /// <summary>
        /// Gets or sets the DataSource property
        /// </summary>
        /// <value></value>
        public override object DataSource
        {
            get 
            {
                if(_dataSource == null)
                {
                    _dataSource = ForumControlUtility.Instance().GetCurrentForumPost(this);
                }
                return _dataSource;
            }
            set
            {
            	// A null value fails this type test too, so DataSource cannot be cleared back to
            	// lazy loading.
            	if(value is ForumPost)
					_dataSource = (ForumPost)value;
				else
                    throw new InvalidCastException("DataSource must be a valid ForumPost object");
            }
        }      
		#endregion
	}
}
