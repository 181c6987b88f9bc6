/*
 * Declares rateable content: its rating count and sum, per-user rating checks, and submitting a
 * rating.
 */
namespace CommunityServer.Components
{
    public interface IRateableContent : IViewableContent
    {
        int RatingCount { get; }

        int RatingSum { get; }

        bool CanRate(User user);

        bool EnableRating(User user);

        void Rate(User user, int rating);
    }
}
