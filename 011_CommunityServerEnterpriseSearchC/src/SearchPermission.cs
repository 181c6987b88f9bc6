namespace CommunityServer.EnterpriseSearch.Components
{
    using CommunityServer.Components;

    /// <summary>
    /// The permission a role needs on a section for the section's content to be found by it.
    /// </summary>
    public class SearchPermission
    {
        private SearchPermission()
        {
        }

        /// <summary>
        /// Reading the content; media galleries grant that with View alone.
        /// </summary>
        public static Permission GetPermission(ApplicationType applicationType)
        {
            if (applicationType == ApplicationType.MediaGallery)
                return Permission.View;
            return Permission.Read;
        }
    }
}
