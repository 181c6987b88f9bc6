/*
 * Supplies the current post category as the object whose property values are compared. It is
 * looked up lazily on first read unless one is assigned.
 */
using CommunityServer.Components;
using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
    /// <summary>
    /// The post category property value comparison.
    /// </summary>
    public class PostCategoryPropertyValueComparison : PropertyValueComparisonBase
    {
        #region Properties

        private PostCategory _dataSource = null;
        public override object DataSource
        {
            get
            {
                // The lookup is cached in the field by the same expression that returns it. A null
                // result is not cached, so the next read looks it up again.
                return _dataSource
                    ?? (_dataSource = CSControlUtility.Instance().GetCurrentPostCategory(this));
            }
            set
            {
                // Only a PostCategory is accepted. Null or any other type throws
                // InvalidCastException.
                if (value is PostCategory)
                    _dataSource = (PostCategory)value;
                else
                    throw new InvalidCastException("DataSource must be a valid PostCategory object");
            }
        }
        #endregion
    }
}
