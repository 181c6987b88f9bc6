/*
 * Base for sub-forms hosted inside a WrappedFormBase. The host sets HostForm, passes its
 * DataSource down, calls the commit hooks (empty here) and asks IsValid, which always passes while
 * IsEnabled is false.
 */
using System.Web.UI;

namespace CommunityServer.Controls
{
	public abstract class WrappedSubFormBase : WrappedFormBase
	{
		#region Abstract Methods

		public abstract bool IsEnabled();

		#endregion

		#region Variables

		private Control _hostForm;

		#endregion

		#region Properties

		public virtual Control HostForm
		{
			get { return _hostForm; }
			set { _hostForm = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Looks at the host's DataItem first, then goes through its DataItems in order and returns
		/// the first item of type T; it returns null when nothing matches or when the host
		/// implements neither interface.
		/// </summary>
		public T GetPropertyFromHostForm<T>() where T : class
		{
			IDataItemContainer hostAsDataContainer = HostForm as IDataItemContainer;
			if (hostAsDataContainer != null)
			{
				T transformedItem = hostAsDataContainer.DataItem as T;
				if (transformedItem != null)
					return transformedItem;
			}
			IDataItemsContainer hostAsDataItemsContainer = HostForm as IDataItemsContainer;
			if (hostAsDataItemsContainer != null && hostAsDataItemsContainer.DataItems != null)
			{
				foreach (object item in hostAsDataItemsContainer.DataItems)
				{
					T transformedItem = item as T;
					if (transformedItem != null)
						return transformedItem;
				}
			}

			return default(T);
		}

		public virtual void ApplyChangesBeforeCommit(object activeObject)
		{
		}

		public virtual void ApplyChangesAfterCommit(object activeObject)
		{
		}

		/// <summary>
		/// A disabled sub-form reports valid without checking its validation group or its own
		/// sub-forms.
		/// </summary>
		public override bool IsValid()
		{
			if (!IsEnabled()) return true;
			return base.IsValid();
		}

		#endregion
	}
}
