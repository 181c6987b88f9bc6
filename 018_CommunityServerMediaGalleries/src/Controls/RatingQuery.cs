/*
 * Query-override control that stores a rating type and item ID in ViewState and copies them,
 * together with page index and size, onto a rating query.
 */
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.MediaGalleries.Controls
{
	public class RatingQuery : QueryOverrideBase
	{
		public RatingType RatingType
		{
			// Unset values read as WeblogPost and -1.
			get { return (RatingType)(ViewState["RatingType"] ?? RatingType.WeblogPost); }
			set { ViewState["RatingType"] = value; }
		}

	    public int ItemID
	    {
	        get { return (int) (ViewState["ItemID"] ?? - 1); }
	        set { ViewState["ItemID"] = value; }
	    }

	    public override void ApplyQueryOverrides(object baseQuery)
		{
			if (baseQuery is CommunityServer.Components.RatingQuery)
			{
				// Only values explicitly set, and therefore present in ViewState, overwrite the
				// base query, so the getter defaults never replace its own values.
				if (ViewState["ItemID"] != null) ((CommunityServer.Components.RatingQuery)baseQuery).ItemID = ItemID;
				if (ViewState["RatingType"] != null) ((CommunityServer.Components.RatingQuery)baseQuery).RatingType = RatingType;
				if (HasPageIndex) ((CommunityServer.Components.RatingQuery)baseQuery).PageIndex = PageIndex;
				if (HasPageSize) ((CommunityServer.Components.RatingQuery)baseQuery).PageSize = PageSize;
			}
		}
	}
}
