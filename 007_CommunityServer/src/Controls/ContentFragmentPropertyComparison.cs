using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Comparison condition that adds "fragmentheader" and "fragmentmoreurl" (case-insensitive) as
	/// property names on a content fragment; any other name goes to the base comparison.
	/// </summary>
	public class ContentFragmentPropertyComparison : PropertyComparisonBase
	{
		#region Private Fields

		private IContentFragment _dataSource;

		#endregion

		#region Overrides Public

		/// <summary>
		/// Gets or sets the object that serves as the default data source for comparison. The default is null.
		/// </summary>
		public override object DataSource
		{
			get
			{
				if ( _dataSource == null)
				{
					_dataSource = CSControlUtility.Instance().GetCurrent<IContentFragment>(this);
				}
				return _dataSource;
			}
			set
			{
				// A null value fails the type test too, so the data source cannot be reset to null
				// through this setter.
				if (value is IContentFragment)
				{
					_dataSource = value as IContentFragment;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid IContentFragment object");
				}
			}
		}
	
		#endregion

		#region Overrides Private

		/// <summary>
		/// Returns the value of the left side of the comparison
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			if (DataSource != null && !string.IsNullOrEmpty(ComparisonProperty1))
			{
				switch (ComparisonProperty1.ToLower())
				{
					case "fragmentheader":
						return ((IContentFragment)DataSource).GetFragmentHeader(this);
					case "fragmentmoreurl":
						return ((IContentFragment)DataSource).GetFragmentMoreUrl(this);
				}
			}

			return base.GetLeftValue();
		}

		/// <summary>
		/// Returns the value of the right side of the comparison
		/// </summary>
		/// <returns></returns>
		protected override object GetRightValue()
		{
			if (DataSource != null && !string.IsNullOrEmpty(ComparisonProperty2))
			{
				switch (ComparisonProperty2.ToLower())
				{
					case "fragmentheader":
						return ((IContentFragment)DataSource).GetFragmentHeader(this);
					case "fragmentmoreurl":
						return ((IContentFragment)DataSource).GetFragmentMoreUrl(this);
				}
			}
			
			return base.GetRightValue();
		}

		#endregion
	}
}
