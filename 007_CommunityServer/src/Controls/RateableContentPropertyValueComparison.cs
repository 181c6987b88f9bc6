using System;
using CommunityServer.Components;
namespace CommunityServer.Controls
{
	/// <summary>
	/// This class is a special case of PropertyValueComparison that handles IRateableContent items.
	/// </summary>
	public class RateableContentPropertyValueComparison : ViewableContentPropertyValueComparison
	{
		#region Object Properties

		/// <summary>
		/// Gets the left-hand comparison value (reads from IRateableContent first, then falls back to the base comparison)
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			// Comparison property names are matched without regard to case; unknown names fall
			// through to the base comparison.
			if (!string.IsNullOrEmpty(ComparisonProperty) && DataSource != null)
			{
				// DataSource can only hold an IRateableContent, so this cast does not yield null
				// here.
				IRateableContent content = DataSource as IRateableContent;

				switch (ComparisonProperty.ToLower())
				{
					case "averagerating":
						int count = content.RatingCount;
						int sum = content.RatingSum;

						if (count > 0)
						{
							return (double)sum / (double)count;
						}

						// -1.0 means there are no ratings yet, keeping it apart from a real
						// average of 0. Example: a sum of 7 over 2 ratings gives 3.5.
						return -1.0;
					case "ratingcount":
						return content.RatingCount;
					case "ratingsum":
						return content.RatingSum;
				}
			}

			return base.GetLeftValue();
		}

		private IRateableContent _content;
		/// <summary>
		/// The IRateableContent object being evaluated - this can be overridden, but is generally derived from the
		/// HTTP Request or ViewState object
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_content == null)
				{
					_content = CSControlUtility.Instance().GetCurrentRateableContent(this);
				}

				return _content;
			}
			set
			{
				if (value is IRateableContent)
				{
					_content = value as IRateableContent;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid IRateableContent object");
				}
			}
		}

		#endregion
	}
}
