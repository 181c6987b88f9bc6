/*
 * Web control that carries paging overrides onto a messages ProfileMessageQuery; its QueryType is
 * kept in view state and defaults to CommentsForCurrentUser.
 */
using System.Web.UI;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	public class ProfileMessageQuery : QueryOverrideBase
	{
		public ProfileMessageQueryType QueryType
		{
			get
			{
				object v = ViewState["QueryType"];
				if (v != null)
					return(ProfileMessageQueryType)v;
				return ProfileMessageQueryType.CommentsForCurrentUser;
			}
			set
			{
				ViewState["QueryType"] = value;
			}
		}


		public override void ApplyQueryOverrides(object baseQuery)
		{

            // Any other query type is ignored, and QueryType itself is not copied here.
            CommunityServer.Messages.ProfileMessageQuery q = baseQuery as CommunityServer.Messages.ProfileMessageQuery;
			if (q == null)
				return;

			if( HasPageIndex )
				q.PageIndex = PageIndex;
            
			if( HasPageSize )
				q.PageSize = PageSize;
            	
		}
	}
}
