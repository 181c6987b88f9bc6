using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    ///PropertyComparison control checks specific values in default set (number, double, string) or values extended IFavorableContent
    /// </summary>
    /// <exception cref="InvalidCastException"></exception>
    /// <code lang="javascript">
    /// &lt;CSControl:FavoritableData runat=&quot;server&quot;&gt;
    ///     &lt;ContentTemplate&gt;
    ///       &lt;CSControl:FavorableContentPropertyComparison EvaluateAs=&quot;Boolean&quot; ComparisonProperty1=&quot;IsFavorite&quot; ComparisonProperty2=&quot;true&quot; CompareOperator=&quot;Equals&quot; runat=&quot;server&quot;&gt;
    ///         &lt;ContentTemplate&gt;
    ///            Is subscribed to &lt;CommunityServer:Text ResourceName=&quot;FavoriteType_Weblog&quot; runat=&quot;server&quot; /&gt;&lt;br&gt;
    ///         &lt;/ContentTemplate&gt;
    ///     &lt;/CSControl:FavorableContentPropertyComparison&gt;
    ///     &lt;/ContentTemplate&gt;
    /// &lt;/CSControl:FavoritableData&gt;
    /// </code>
    public class FavorableContentPropertyComparison : ViewableContentPropertyComparison
    {
        private IFavorableContent _content;

        #region Protected Methods

        /// <summary>
        /// Gets the value of the control's left operator
        /// </summary>
        /// <returns>Value of custom control</returns>
        protected override object GetLeftValue()
        {
            // Only "isfavorite" is handled here, evaluated for the signed-in user; other names and
            // literals go to the base comparison.
            if (!string.IsNullOrEmpty(this.ComparisonProperty1) && this.DataSource != null)
            {
                IFavorableContent content = this.DataSource as IFavorableContent;

                switch (this.ComparisonProperty1.ToLower())
                {
                    case "isfavorite":
                        // DataSource always holds an IFavorableContent because the setter rejects
                        // any other type.
                        return content.IsFavorite(CSControlUtility.Instance().GetCurrentCSContext(this.Page).User);
                }
            }

            return base.GetLeftValue();
        }

        /// <summary>
        /// Gets the value of the control's right operator
        /// </summary>
        /// <returns>Value of custom control</returns>
        protected override object GetRightValue()
        {
            // Same rule as the left side, so "IsFavorite" may appear on either side of the
            // comparison.
            if (!string.IsNullOrEmpty(this.ComparisonProperty2) && this.DataSource != null)
            {
                IFavorableContent content = this.DataSource as IFavorableContent;

                switch (this.ComparisonProperty2.ToLower())
                {
                    case "isfavorite":
                        return content.IsFavorite(CSControlUtility.Instance().GetCurrentCSContext(this.Page).User);
                }
            }

            return base.GetRightValue();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_content == null)
                {
                    // Taken from the current context when not assigned; null skips the favorite
                    // lookup on both sides.
                    _content = CSControlUtility.Instance().GetCurrentFavorableContent(this);
                }

                return _content;
            }
            set
            {
                if (value is IFavorableContent)
                {
                    _content = value as IFavorableContent;
                    return;
                }

                throw new InvalidCastException("DataSource must be a valid IFavorableContent object");
            }
        }

        #endregion
    }
}
