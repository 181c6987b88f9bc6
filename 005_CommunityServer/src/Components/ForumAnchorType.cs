/*
 * Numbers the forum navigation targets: menu entries, post lists, account pages and subscriptions.
 * The values are explicit, so each keeps its number even if members are reordered.
 */
namespace CommunityServer.Components
{
    public enum ForumAnchorType
    {
        MenuHome = 0,
        MenuSearch = 1,
        MenuEditProfile = 2,
        MenuLogin = 3,
        MenuLogout = 4,
        MenuRegister = 5,
        MenuMemberList = 6,
        MenuMyForums = 7,
        MenuFaq = 8,
        MenuModerate = 9,
        MenuAdmin = 10,
        PostsUnanswered = 11,
        PostsActive = 12,
        PostsNotRead = 13,
        UserRegister = 14,
        UserForgotPassword = 15,
        Login = 16,
        MenuPrivateForum = 17,
        PostsVideos = 18,
        ForumSubscriptions = 19
    }
}
