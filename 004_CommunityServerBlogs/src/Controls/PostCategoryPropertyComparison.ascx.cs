/*
 * Feeds the base property comparison with a post category. This is the category assigned through
 * DataSource or, failing that, the page's current category, looked up once and cached.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using Valbeto.Common;

namespace CommunityServer.Blogs.Controls
{
	public class PostCategoryPropertyComparison : PropertyComparisonBase
	{
		private PostCategory _dataSource;
		public override object DataSource
		{
			get
			{
				if(_dataSource == null)
				{
					_dataSource = WeblogControlUtility.Instance().GetCurrentPostCategory(this);
				}
				return _dataSource;
			}
			set
			{
				// Any value that is not a PostCategory, including null, throws.
				if(value is PostCategory)
				{
					_dataSource = (PostCategory)value;
				}
				else
				{
					throw new InvalidCastException("DataSource must be a valid PostCategory object");
				}
			}
		}
	}
}
