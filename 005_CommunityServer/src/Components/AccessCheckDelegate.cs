namespace CommunityServer.Components
{
	/// <param name="post">used for moderation checks</param>
    public delegate void AccessCheckDelegate(Section section, Permission permission, User user, Post post);
}
