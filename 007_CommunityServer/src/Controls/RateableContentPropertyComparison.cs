namespace CommunityServer.Controls
{
	using System;
	using CommunityServer.Components;

	/// <summary>
	/// Utility for determining whether a property within the post object matches another value, either a string or another property
	/// Can be tied with the subclasses of PropertyComparisonBase to determine output
	/// 'averagerating', 'ratingcount' and 'ratingsum' are also valid comparison properties
	/// </summary>
	public class RateableContentPropertyComparison : ViewableContentPropertyComparison
	{
		private IRateableContent _content;

		/// <summary>
		/// Gets the left value
		/// </summary>
		/// <returns></returns>
		protected override object GetLeftValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty1) && DataSource != null)
			{
				switch (ComparisonProperty1.ToLower())
				{
					case "averagerating":
						int ratingCount = ((IRateableContent)DataSource).RatingCount;
						int ratingSum = ((IRateableContent)DataSource).RatingSum;

						if (ratingCount > 0)
						{
							return ratingSum / (double)ratingCount;
						}

						return -1d;
					case "ratingcount":
						return ((IRateableContent)DataSource).RatingCount;
					case "ratingsum":
						return ((IRateableContent)DataSource).RatingSum;
					default:
						break;
				}
			}

			return base.GetLeftValue();
		}

		/// <summary>
		/// Gets the right value
		/// </summary>
		/// <returns></returns>
		protected override object GetRightValue()
		{
			if (!string.IsNullOrEmpty(ComparisonProperty2) && DataSource != null)
			{
				switch (ComparisonProperty2.ToLower())
				{
					case "averagerating":
						int ratingCount = ((IRateableContent)DataSource).RatingCount;
						int ratingSum = ((IRateableContent)DataSource).RatingSum;

						if (ratingCount > 0)
						{
							return ratingSum / (double)ratingCount;
						}

						return -1d;
					case "ratingcount":
						return ((IRateableContent)DataSource).RatingCount;
					case "ratingsum":
						return ((IRateableContent)DataSource).RatingSum;
					default:
						break;
				}
			}

			return base.GetRightValue();
		}

		/// <summary>
		/// The IRateableContent to consider.  If not explicitly provided, it defers to CSControlUtility.GetCurrentRateableContent(NamingContainer)
		/// </summary>
		public override object DataSource
		{
			get
			{
				if (_content == null)
					_content = CSControlUtility.Instance().GetCurrentRateableContent(this);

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
	}
}
