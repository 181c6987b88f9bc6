/*
 * Renders an IContentFragment by letting it add its own controls, and hides itself when there is
 * nothing to show. The fragment comes from the current context unless DataSource is set.
 */
using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class ContentFragment : WrappedContentBase
	{
		IContentFragment _dataSource;

		#region Properties

		public override object DataSource
		{
			get
			{
				if(this._dataSource == null) this._dataSource = CSControlUtility.Instance().GetCurrent<IContentFragment>(this);
				return this._dataSource;
			}
			set
			{
				// A null or non-fragment value throws InvalidCastException.
				if(value is CommunityServer.Components.IContentFragment)
					this._dataSource = value as CommunityServer.Components.IContentFragment;
				else
					throw new System.InvalidCastException("DataSource must be a valid IContentFragment object");
			}
		}

		#endregion

		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			IContentFragment fragment = DataSource as IContentFragment;
			// The control is hidden both when no fragment is found and when the fragment adds no
			// controls.
			if(fragment == null)
			{
				AutomatedVisible = false;
				return;
			}

			fragment.AddContentControls(control);

			if(control.Controls.Count == 0)
				AutomatedVisible = false;
		}
	}
}
