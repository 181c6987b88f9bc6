using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.Glow;


namespace CommunityServer.Wikis.Controls
{
    /// <summary>
    /// This class extends the base RateableContentYesNoRating content fragment implementation to track yes/no ratings for a Wiki Page.
    /// </summary>
    public class PageRating : RateableContentYesNoRatingBase
    {
        /// <summary>
        /// Null until set or resolved; a null lookup result is retried on the next get.
        /// </summary>
        CommunityServer.Wikis.Components.Page _page = null;

        #region DataBound
        /// <summary>
        /// Gets or sets the data source to which to bind.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                if (_page == null)
                    _page = CommunityServer.Wikis.Controls.WikiControlUtility.Instance().GetCurrentPage(this);
                return _page;
            }
            set
            {
                // Anything other than a wiki Page, null included, throws.
                if(value is CommunityServer.Wikis.Components.Page)
                    _page = value as CommunityServer.Wikis.Components.Page;
                else
                    throw new System.InvalidCastException("DataSource must be a valid Wiki Page object");
            }
        }
        #endregion
    }
}
