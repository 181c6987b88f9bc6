using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Query overrides of a post list over a thread query: application query controls override
	/// ApplyQueryOverrides(ThreadQuery) to copy their own settings, then the paging is applied.
	/// </summary>
	public class PostQuery : PostQueryWithType
	{
		public virtual void ApplyQueryOverrides(ThreadQuery query)
		{
			base.ApplyQueryOverrides((object)query);
		}

		public override void ApplyQueryOverrides(object query)
		{
			ThreadQuery threadQuery = query as ThreadQuery;
			if (threadQuery != null)
				ApplyQueryOverrides(threadQuery);
			else
				base.ApplyQueryOverrides(query);
		}
	}
}
