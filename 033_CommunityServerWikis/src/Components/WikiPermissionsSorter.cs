using System.Collections.Generic;

namespace CommunityServer.Wikis.Components
{
	/// <summary>Orders wiki permissions by role name.</summary>
	public class WikiPermissionsSorter : IComparer<WikiPermission>
	{
		public int Compare(WikiPermission x, WikiPermission y)
		{
			return string.Compare(x.RoleName, y.RoleName);
		}
	}

	/// <summary>Which pages the control panel's page list shows ("ip" query value): all, or the unpublished ones.</summary>
	public enum WikiPagePublishedFilter
	{
		All = -1,
		Unpublished = 1
	}
}
