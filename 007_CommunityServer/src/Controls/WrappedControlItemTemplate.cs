/*
 * Adds one plain Control to each container it is instantiated in, and lets a supplied delegate
 * create that control's children. On the control's DataBinding event, it passes the control and
 * its data-item naming container to a supplied binder.
 */
using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
	public class WrappedControlItemTemplate : ITemplate
	{
		public delegate void ChildControlCreator(Control control);
		public delegate void DataBinder(Control control, IDataItemContainer dataItemContainer);

		private DataBinder _itemBinder;
		private ChildControlCreator _childControlCreator;
		/// <summary>
		/// Shared by every control this template creates.
		/// </summary>
		private bool _isDataBound = false;

		public WrappedControlItemTemplate( DataBinder itemBinder, ChildControlCreator childControlCreator )
		{
			_itemBinder = itemBinder;
			_childControlCreator = childControlCreator;
		}

		public void InstantiateIn(Control container)
		{
			Control control = new Control();
			control.DataBinding += new EventHandler(WrappedControlItemTemplate_DataBinding);
			container.Controls.Add(control);

			_childControlCreator(control);
		}

		private void WrappedControlItemTemplate_DataBinding(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (control != null)
			{
				IDataItemContainer container = control.NamingContainer as IDataItemContainer;
				if(container != null)
				{
					// After the first bind, later binds are skipped unless the naming container's
					// parent is a Repeater, in which case every item binds.
					if (!_isDataBound || control.NamingContainer.Parent is System.Web.UI.WebControls.Repeater)
					{
						_isDataBound = true;
						
						// Call the delegate to bind the control.
						_itemBinder(control, container);
					}
				}
			}
		}
	}
}
