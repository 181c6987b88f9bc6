using CommunityServer.Configuration;
// using CommunityServer.Users.Components; (no assembly holds this namespace; nothing of it is used here)
using CommunityServer.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// Summary description for ForumSectionQuery.
	/// </summary>
	public class ForumSectionQuery : SectionQuery
	{
		public ForumSectionQuery()
		{}

		/// <summary>
		/// Every forum kind, deleted and reporting forums included, is returned unless a flag is
		/// cleared.
		/// </summary>
		public bool IncludeNormalForums = true;
		public bool IncludeLinkForums = true;
		public bool IncludeKBForums = true;
		public bool IncludeFAQForums = true;
		public bool IncludeNewsletterForums = true;
		public bool IncludeDeletedForums = true;
		public bool IncludeReportingForums = true;
	}
}
