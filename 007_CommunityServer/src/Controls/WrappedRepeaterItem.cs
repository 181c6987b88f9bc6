/*
 * A repeater item whose DataItem ignores null assignments, so an item already bound keeps its
 * data.
 */
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	public class WrappedRepeaterItem : RepeaterItem
	{
		public WrappedRepeaterItem(int itemIndex, ListItemType itemType) : base(itemIndex, itemType)
		{
		}

		/// <summary>
		/// DataItem. Overridable.
		/// </summary>
		public override object DataItem
		{
			get
			{
				return base.DataItem;
			}
			set
			{
				if (value != null)
				{
					base.DataItem = value;
				}
			}
		}
	}
}
