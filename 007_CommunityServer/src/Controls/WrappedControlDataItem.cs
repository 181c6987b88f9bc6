/*
 * A naming container that holds one data item together with its data index and display index. All
 * three are fixed at construction and exposed read-only through IDataItemContainer. Being an
 * INamingContainer, it scopes the IDs of its child controls, so repeated instances do not clash.
 */
using System.Web.UI;

namespace CommunityServer.Controls
{
    public class WrappedControlDataItem : Control, IDataItemContainer, INamingContainer
    {
        private object _dataItem;
        private int _dataItemIndex;
        private int _displayIndex;

        public WrappedControlDataItem(object dataItem, int dataItemIndex, int displayIndex)
        {
            _dataItem = dataItem;
            _dataItemIndex = dataItemIndex;
            _displayIndex = displayIndex;
        }

        public object DataItem
        {
            get
            {
                return _dataItem;
            }
        }

        public int DataItemIndex
        {
            get
            {
                return _dataItemIndex;
            }
        }

        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
        }
    }
}
