using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
    /// Used to retrieve data within a blog context.
    /// </summary>
    public class LinkCategoryData : ObjectDataBase
    {
        private LinkCategory _linkCategory;

        /// <summary>
        /// Gets the hyper link.
        /// </summary>
        /// <returns></returns>
        protected override HyperLink GetHyperLink() { return null; }

        /// <summary>
        /// Gets the data source for this data item.  A LinkCategory Object.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Lazily resolved from the surrounding control. A null result is looked up again
                // on every read.
                if (this._linkCategory == null)
                {
                    this._linkCategory = WeblogControlUtility.Instance().GetCurrentLinkCategory(this);
                }

                return this._linkCategory;
            }
            set
            {
                // Only a LinkCategory is accepted. Null fails the "is" test and throws.
                if (value is LinkCategory)
                {
                    this._linkCategory = value as LinkCategory;
                    return;
                }

                throw new InvalidCastException("DataSource must be a valid LinkCategory object");
            }
        }
		
	}
}
