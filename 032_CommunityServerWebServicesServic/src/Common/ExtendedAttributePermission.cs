/*
 * Declares an enum with three permission levels: None, Read and Write.
 */
namespace CommunityServer.WebServices.Services.Common
{
    public enum ExtendedAttributePermission
    {
        None,

        Read,

        Write
    }
}
