/*
 * Chooses whether pages can be indexed; zero, the default, is FirstPageOnly.
 */
namespace CommunityServer.Urls
{
    public enum IndexableOption
    {
        FirstPageOnly = 0,
        Indexable,
        NotIndexable
    }
}
