/*
 * Content with raw and formatted bodies, rendered for a post target.
 */
namespace CommunityServer.Components
{
	public interface IContent
	{
        string Body
        { get;set; }

        string FormattedBody
        { get; set; }

        string RenderedBody(PostTarget target);
	}
}
