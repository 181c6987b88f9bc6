using System;
using CommunityServer.Components;
using Valbeto.Glow;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{

	/// <summary>
	/// The PostCategoryPropertyComparison evaluates a set of conditions such as whether or not the current PostCategory is of a specific
	/// CategoryType and/or is a descendant/child/parent of a specified PostCategory and determines what will be conditionally rendered.
	/// </summary>
	public class PostCategoryPropertyComparison : PropertyComparisonBase
	{
		
		private PostCategory _dataSource = null;
		/// <summary>
		/// Gets or Sets the current PostCategory object.  If none is specified the implicit object for the current MediaGallery page request will be utilized.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// The current category is looked up only while none is held, so an assigned
				// category is kept for the life of the control.
				if (_dataSource is null)
					_dataSource = MediaGalleryControlUtility.Instance().GetCurrentPostCategory(this);

				return _dataSource;
			}
			set
			{
				// Any non-PostCategory value, null included, throws, so the setter cannot be used
				// to return to the implicit category.
				if (value is PostCategory) 
				{
					_dataSource = (PostCategory)value;
				}
				else
					throw new InvalidCastException("DataSource must be a valid PostCategory object");
			}
		}
	}
}
