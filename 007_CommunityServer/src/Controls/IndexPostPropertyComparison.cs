/*
 * Supplies an IndexPost as the data source of a property comparison. The post is taken from the
 * current index post in the context unless one is assigned, and property lookups are left to
 * PropertyComparisonBase.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class IndexPostPropertyComparison : PropertyComparisonBase
    {
        private IndexPost _dataSource;
        
        public override Object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = CSControlUtility.Instance().GetCurrentIndexPost(this);
                return _dataSource;
            }
            set
            {
                if (value is IndexPost)
                    _dataSource = (IndexPost)value;
                else
                    throw new InvalidCastException("DataSource must be a valid IndexPost object");
            }
        }
    }
}
