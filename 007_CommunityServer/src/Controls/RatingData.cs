/*
 * Data control for a Rating that exposes no hyperlink. DataSource defaults lazily to the current
 * rating and caches it; assigning anything other than a Rating, null included, throws.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	public class RatingData : ObjectDataBase
	{
		private Rating _dataSource;
		protected override HyperLink GetHyperLink()
		{
			return null;
		}

		public override Object DataSource
		{
			get
			{
				if (_dataSource == null)
					_dataSource = CSControlUtility.Instance().GetCurrentRating(this);
				return _dataSource;
			}
			set
			{
				if (value is Rating)
					_dataSource = (Rating)value;
				else
					throw new InvalidCastException("DataSource must be a valid Rating object");
			}
		}
	}
}
