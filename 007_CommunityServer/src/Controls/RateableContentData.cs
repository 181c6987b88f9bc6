/*
 * Adds the rating values of the current or assigned rateable content (average, count and sum) to
 * the properties of the viewable-content data control.
 */
using System;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class RateableContentData : ViewableContentData
	{
		private IRateableContent _content;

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
					_content = value as IRateableContent;
				else
					throw new InvalidCastException("DataSource must be a valid IRateableContent object");
			}
		}

		protected override object GetPropertyValue(string property)
		{
			if (!string.IsNullOrEmpty(property) && this.DataSource != null)
			{
				IRateableContent content = this.DataSource as IRateableContent;

				// Names compare case-insensitively; any name not listed falls through to the base
				// class.
				switch (property.ToLower())
				{
					case "averagerating":
						int count = content.RatingCount;
						int sum = content.RatingSum;

						// The average is sum over count, so a sum of 14 and a count of 4 give 3.5;
						// with no ratings the result is -1 and no division happens.
						if (count > 0)
						{
							return ((double)sum / (double)count);
						}
						else
						{
							return -1d;
						}

					case "ratingcount":
						return content.RatingCount;

					case "ratingsum":
						return content.RatingSum;
				}
			}

			return base.GetPropertyValue(property);
		}
	}
}
