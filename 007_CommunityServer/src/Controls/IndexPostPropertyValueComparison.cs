using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// A comparison that has the ability to evaluate <see cref="CommunityServer.Components.IndexPost" /> property properties against 
    /// a specified value. The default behavior is to use the current <see cref="CommunityServer.Components.IndexPost" />, or this 
    /// comparison can be used to evaluate an <see cref="CommunityServer.Components.IndexPost" /> provided by some other control.
    /// </summary>
    public class IndexPostPropertyValueComparison : PropertyValueComparisonBase
    {
        private IndexPost _dataSource = null;

        /// <summary>
        /// Must be a <see cref="CommunityServer.Components.IndexPost" />
        /// The default behavior is to use the current <see cref="CommunityServer.Components.IndexPost" />, or this 
        /// comparison can be used to evaluate a different <see cref="CommunityServer.Components.IndexPost" />. 
        /// </summary>
        public override object DataSource
        {
            get
            {
                // The current index post is looked up once and cached; a null result is looked up
                // again on the next read.
                if (this._dataSource == null)
                {
                    this._dataSource = CSControlUtility.Instance().GetCurrentIndexPost(this);
                }

                return this._dataSource;
            }
            set
            {
                // Null and other types are both rejected, so once set the value is never replaced
                // by the current index post.
                if (value is IndexPost)
                {
                    this._dataSource = (IndexPost)value;
                }
                else
                {
                    throw new System.InvalidCastException("DataSource must be a valid IndexPost object");
                }
            }
        }
    }
}
