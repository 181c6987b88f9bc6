/*
 * Shows post category data with no hyperlink. The category comes from the page context unless one
 * is assigned, and assigning anything other than a PostCategory throws InvalidCastException.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	
	public class PostCategoryData : ObjectDataBase
	{
		protected override HyperLink GetHyperLink()
		{
			return null;
			
		}
		
		 
		private PostCategory _postCategory;
		public override object DataSource
		{
			get
			{
				if (_postCategory == null)
				{
					_postCategory = CSControlUtility.Instance().GetCurrentPostCategory(this);
				}
				return _postCategory;

			}
			set
			{
				if (value is PostCategory)
				{
					_postCategory = value as PostCategory;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid PostCategory object");
				}
			}
		}
		 
	}
}
