/*
 * Returns the current object of a requested reference type.
 */
namespace CommunityServer.Components
{
    public interface IApplicationContext
    {
        T GetCurrent<T>() where T : class;
    }
}
