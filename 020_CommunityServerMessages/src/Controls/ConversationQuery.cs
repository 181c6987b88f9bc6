/*
 * Applies view-state settings for read status and paging onto a conversation query, leaving any
 * setting that was never set at the query's own value.
 */
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Messages.Controls
{
	public class ConversationQuery : QueryOverrideBase
	{
		public ConversationReadStatus ReadStatus
		{
			get
			{
				if (this.ViewState["ReadStatus"] != null)
					return (ConversationReadStatus)this.ViewState["ReadStatus"];
				else
					return ConversationReadStatus.NotSet;
			}
			set { this.ViewState["ReadStatus"] = value; }
		}

		public override void ApplyQueryOverrides(object baseQuery)
		{
			CommunityServer.Messages.ConversationQuery messageQuery = baseQuery as CommunityServer.Messages.ConversationQuery;
			if (messageQuery == null)
				return;

			// This checks view state because the getter reports NotSet when unset, which would
			// otherwise overwrite the query's read status.
			if (this.ViewState["ReadStatus"] != null)
				messageQuery.ReadStatus = ReadStatus;

			if (HasPageIndex) { messageQuery.PageIndex = PageIndex; };
			if (HasPageSize) { messageQuery.PageSize = PageSize; };
		}
	}
}
