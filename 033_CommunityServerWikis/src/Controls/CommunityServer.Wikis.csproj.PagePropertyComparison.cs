using System.Web.UI;
using Valbeto.Common;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Valbeto.DynamicConfiguration.Components;
using Valbeto.Glow;

namespace CommunityServer.Wikis.Controls
{
    /// <summary>
    /// This class extends the base ContentFragment content fragment implementation to allow for comparing the values of properties tied to a Wiki Page.
    /// </summary>
    public class PagePropertyComparison : CommunityServer.Controls.PropertyComparisonBase
    {
        /// <summary>
        /// Cached page; null means not yet resolved, so the next get looks up the current page
        /// again.
        /// </summary>
        CommunityServer.Wikis.Components.Page _dataSource = null;

        #region DataBound
        /// <summary>
        /// Gets or sets the data source to which to bind.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // Lazily resolves the page from the control's context on first read; if that
                // lookup yields null, later reads retry it.
                if (_dataSource == null)
                    _dataSource = CommunityServer.Wikis.Controls.WikiControlUtility.Instance().GetCurrentPage(this);
                return _dataSource;
            }
            set
            {
                // Only a wiki Page is accepted; null or any other type throws rather than leaving
                // a stale value.
                if (value is CommunityServer.Wikis.Components.Page)
                    _dataSource = (CommunityServer.Wikis.Components.Page)value;
                else
                    throw new System.InvalidCastException("DataSource must be a valid Wiki Page object");
            }
        }
        #endregion
    }
}
