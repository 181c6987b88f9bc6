/*
 * Lets the inherited comparison take its left-hand value from the current content fragment, either
 * its header or its "more" URL. The fragment is looked up lazily from the control's context and
 * cached. Any other comparison property, or a missing source, is handed to the base
 * implementation.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class ContentFragmentPropertyValueComparison : PropertyValueComparisonBase
    {
        private IContentFragment _dataSource;

        protected override object GetLeftValue()
        {
            if (DataSource != null && !string.IsNullOrEmpty(ComparisonProperty))
            {
                // Names are matched case-insensitively. Each fragment method gets this control as
                // its argument.
                switch (ComparisonProperty.ToLower())
                {
                    case "fragmentheader":
                        return ((IContentFragment)DataSource).GetFragmentHeader(this);

                    case "fragmentmoreurl":
                        return ((IContentFragment)DataSource).GetFragmentMoreUrl(this);
                }
            }

            return base.GetLeftValue();
        }

        public override object DataSource
        {
            get
            {
                if (_dataSource == null)
                    _dataSource = CSControlUtility.Instance().GetCurrent<IContentFragment>(this);

                return _dataSource;
            }
            set
            {
                if (value is CommunityServer.Components.IContentFragment)
                    _dataSource = value as CommunityServer.Components.IContentFragment;
                else
                    throw new InvalidCastException("DataSource must be a valid IContentFragment object");
            }
        }
    }
}
