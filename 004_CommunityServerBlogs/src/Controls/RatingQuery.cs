/*
 * Holds overrides for a rating query, with rating type and item ID kept in ViewState and
 * defaulting to PostRating and -1. ApplyQueryOverrides acts only on a rating query. It copies
 * ItemID and RatingType only when their ViewState keys exist, and copies page index and size only
 * when HasPageIndex or HasPageSize is true.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	public class RatingQuery : QueryOverrideBase
	{
		public RatingType RatingType
		{
			get
			{
				object value = ViewState["RatingType"];
				if (value != null)
				{
					return (RatingType) value;
				}

				return RatingType.PostRating;
			}
			set { ViewState["RatingType"] = value; }
		}
		
		public int ItemID
		{
			get
			{
				object value = ViewState["ItemID"];
				if (value != null)
				{
					return (int) value;
				}

				return -1;
			}
			set { ViewState["ItemID"] = value; }
		}

		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Components.RatingQuery q = baseQuery as CommunityServer.Components.RatingQuery;
			if (q != null)
			{
				if (ViewState["ItemID"] != null)
				{
					q.ItemID = ItemID;
				}
				
				if (ViewState["RatingType"] != null)
				{
					q.RatingType = RatingType;
				}
				
				if (HasPageIndex)
				{
					q.PageIndex = PageIndex;
				}
				
				if (HasPageSize)
				{
					q.PageSize = PageSize;
				}
			}
		}
	}
}
