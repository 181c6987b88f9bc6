/*
 * Paging and theme criteria for content fragment lookups.
 */
namespace CommunityServer.Components
{
	public class ContentFragmentQuery
	{
		public ContentFragmentQuery()
		{
		}

		public int PageIndex;

		public int PageSize = 9999;
        public string ThemeName = "";
	}
}
