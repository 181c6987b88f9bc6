/*
 * An entry in a browseable list, exposing its id, name, preview HTML, rendered HTML and render
 * URL.
 */
namespace CommunityServer.Components
{
    public interface IBrowseableListItem
    {
        string ID
        { get; }

        string Name
        { get; }

        string PreviewHTML
        { get; }

        string RenderHTML
        { get; }

        string RenderURL
        { get; }
    }
}
