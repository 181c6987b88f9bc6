namespace CommunityServer.Components
{
	/// <summary>
	/// Used to query users by their role in forums and weblogs
	/// </summary>
	public class SectionMembershipQuery
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public SectionMembershipQuery() {}

		/// <summary>
		/// The section id of the forum or weblog
		/// </summary>
        public int SectionID = -1;

		/// <summary>
		/// The role to search for
		/// </summary>
		public SectionMembershipType MembershipType = SectionMembershipType.Manager;

		/// <summary>
		/// Find only users with this userid.  This effectively lets us use the SectionMembershipQuery
		/// with a User object to find all their roles.
		/// </summary>
		public int UserID = -1;

		/// <summary>
		/// Sort by username or display name
		/// </summary>
		public SectionMembershipSortBy SortBy = SectionMembershipSortBy.Username;

		/// <summary>
		/// Sort by asc or desc
		/// </summary>
		public SortOrder SortOrder;

		/// <summary>
		/// Number of users to return per page
		/// </summary>
		public int PageSize = 20;

		/// <summary>
		/// The page to return
		/// </summary>
		public int PageIndex = 0;

        /// <summary>
        /// Builds a cache key from paging, section, site settings and user. MembershipType, SortBy,
        /// SortOrder and SectionApplicationType are not part of it, so queries differing only in
        /// those share one key.
        /// </summary>
        public string Key
        {
            get
            {
                return string.Format(
                    "PI{0}PS{1}SID{2}SID{3}UID{4}"
                    , PageIndex
                    , PageSize
                    , SectionID
                    , CSContext.Current.SettingsID
                    , UserID
                    );
            }
        }

        /// <summary>
        /// An application type from which to request users
        /// </summary>
        public ApplicationType SectionApplicationType = ApplicationType.Unknown;
	}

}
