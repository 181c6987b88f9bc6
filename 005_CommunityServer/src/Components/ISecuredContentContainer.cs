namespace CommunityServer.Components
{
	/// <summary>
	/// A content container that provides security settings
	/// </summary>
    public interface ISecuredContentContainer : IContentContainer
    {
        bool ValidatePermission(Permission permission, User user);

        /// <summary>
        /// This overload checks the permission against one content item, not only the container.
        /// </summary>
        bool ValidatePermission(Permission permission, User user, IViewableContent content);
	}
}
