/*
 * Adapts a pair of callbacks into an ITemplate. Instantiation adds a fresh Control to the
 * container and lets the creator callback populate it. The binder callback runs later, when that
 * control data-binds.
 */
using System.Web.UI;

namespace CommunityServer.Controls
{
	public class SingleBoundItemTemplate : ITemplate
	{
		public delegate void ChildControlCreator(Control control);
		public delegate void DataBinder(Control control, IDataItemContainer dataItemContainer);

		private bool _isDataBound;
		private SingleBoundItemTemplate.ChildControlCreator _childControlCreator;
		private SingleBoundItemTemplate.DataBinder _itemBinder;

		public SingleBoundItemTemplate (SingleBoundItemTemplate.DataBinder itemBinder, SingleBoundItemTemplate.ChildControlCreator childControlCreator)
		{
			this._itemBinder = itemBinder;
			this._childControlCreator = childControlCreator;
		}

		public void InstantiateIn (Control container)
		{
			Control ctl = new Control();
			ctl.DataBinding += new System.EventHandler(SingleBoundItemTemplate_DataBinding);
			container.Controls.Add(ctl);
			this._childControlCreator(ctl);
		}

		private void SingleBoundItemTemplate_DataBinding (object sender, System.EventArgs e)
		{
			Control ctl = sender as Control;
			if(ctl != null)
			{
				IDataItemContainer dic = ctl.NamingContainer as IDataItemContainer;
				// Binds once per template instance, because the flag lives on the template. Later
				// DataBinding events do nothing, and so does a control whose naming container is
				// not an IDataItemContainer.
				if(dic != null && !_isDataBound)
				{
					_isDataBound = true;
					this._itemBinder(ctl, dic);
				}
			}
		}
	}
}
