/*
 * Holds one data item with its source and display indexes, exposed read-only through
 * IDataItemContainer so controls inside it can reach that item during data binding.
 */
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// INamingContainer makes this the NamingContainer of controls placed inside it.
	/// </summary>
	public class WrappedControlItem : Control, IDataItemContainer, INamingContainer
	{
		private object _dataItem;
		private int _dataItemIndex;
		private int _displayIndex;

		public WrappedControlItem(object dataItem, int dataItemIndex, int displayIndex)
		{
			_dataItem = dataItem;
			_dataItemIndex = dataItemIndex;
			_displayIndex = displayIndex;
		}

		public object DataItem
		{
			get { return _dataItem; }
		}

		public int DataItemIndex
		{
			get { return _dataItemIndex; }
		}

		public int DisplayIndex
		{
			get { return _displayIndex; }
		}
	}
}
