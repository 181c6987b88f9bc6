/*
 * Turns two delegates into an ITemplate. InstantiateIn adds a new empty Control to the container,
 * hooks its DataBinding event and only then calls the child-creator delegate to fill it. When that
 * control is data-bound, the handler passes it and its naming container to the binder delegate,
 * but only if the naming container implements IDataItemContainer.
 */
using System;
using System.Web.UI;

namespace CommunityServer.Controls
{
    public class ItemTemplate :  ITemplate
    {

        public delegate void DataBinder(Control control, IDataItemContainer dataItemContainer);
        public delegate void ChildControlCreator(Control control);


        private DataBinder _itemBinder;
        private ChildControlCreator _childControlCreator;

        public ItemTemplate(DataBinder itemBinder, ChildControlCreator childControlCreator)
        {
            _itemBinder = itemBinder;
            _childControlCreator = childControlCreator;
        }

        public void InstantiateIn(Control container)
        {
            Control ctrl = new Control();
            // The handler is attached before the control is added and filled, so it is in place by
            // the time the container is data-bound.
            ctrl.DataBinding += new EventHandler(ItemTemplate_DataBinding);
            container.Controls.Add(ctrl);
            _childControlCreator.Invoke(ctrl);
        }

        private void ItemTemplate_DataBinding(object sender, EventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl != null)
            {
                // Outside a data-bound container such as a repeater item, the naming container is
                // not an IDataItemContainer and the binder is never called.
                IDataItemContainer container = ctrl.NamingContainer as IDataItemContainer;
                if (container != null)
                    _itemBinder(ctrl, container);
            }
        }
    }
}
