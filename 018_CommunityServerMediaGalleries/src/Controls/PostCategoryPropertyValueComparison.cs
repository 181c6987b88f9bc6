using System;
using System.ComponentModel;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	/// <summary>
	/// Compares fields for a mediaGallery post category to the *current* post category, or a supplied PostCategory object.
	/// </summary>
	public class PostCategoryPropertyValueComparison : PropertyValueComparisonBase
	{
		private PostCategory _dataSource;

		/// <summary>
		/// Gets or sets the data source.
		/// </summary>
		/// <value>The data source.</value>
		[DefaultValue(null)]
		public override object DataSource
		{
			get
			{
				// A null value falls back to the current post category, so assigning null only
				// defers to that lookup.
				if (_dataSource == null)
					_dataSource = MediaGalleryControlUtility.Instance().GetCurrentPostCategory(this);
				return _dataSource;
			}
			set
			{
				// Null fails the type test too, so setting null throws.
				if (value is PostCategory)
					_dataSource = (PostCategory)value;
				else
					throw new InvalidCastException("DataSource must be a valid PostCategory object");
			}
		}
	}
}
