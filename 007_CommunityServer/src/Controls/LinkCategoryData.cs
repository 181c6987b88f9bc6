/*
 * Exposes the current link category as the data object for data-display controls. The category is
 * resolved lazily from the page context unless one is assigned.
 */
using CommunityServer.Components;
using System;
using System.Web.UI.WebControls;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Summary description for LinkCategoryData.
	/// </summary>
	public class LinkCategoryData : ObjectDataBase
	{
		#region ObjectDataBase Implementation

		LinkCategory _linkCategory = null;

		protected override HyperLink GetHyperLink()
		{
			// Returns null, so no hyperlink is supplied for this data object.
			return null;
		}
		#endregion
		#region IObjectData implementation

		public override object DataSource
		{
			get
			{
				if (_linkCategory == null)
					_linkCategory = CSControlUtility.Instance().GetCurrentLinkCategory(this);
				return _linkCategory;
			}
			set
			{
				// Only a LinkCategory is accepted. Null or any other type throws
				// InvalidCastException.
				if (value is LinkCategory)
					_linkCategory = value as LinkCategory;
				else
					throw new InvalidCastException("DataSource must be a valid LinkCategory object");
			}
		}
		#endregion
	}
}
