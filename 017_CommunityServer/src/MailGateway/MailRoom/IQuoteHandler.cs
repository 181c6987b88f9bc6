/*
 * Declares a body-processing interface that reports an integer location and a before-or-after
 * collapse position.
 */
namespace CommunityServer.MailGateway.MailRoom
{
    public enum QuoteCollapseLocation
    {
        Before,
        After
    }

    public interface IQuoteHandler
    {
        QuoteCollapseLocation CollapsePosition { get; }
        int QuoteLocation { get; }
        bool Process(string body);
    }
}
