namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Defines constants possibly used in the querystring of a weblog
	/// </summary>
	/// <remarks>
	/// This class defines constant values for usage in a weblog querystring
	/// </remarks>
	public static class WeblogQueryStringProperties
	{

        /// <summary>
        /// The ApplicationKey of a  weblog... used as "WeblogApp={0}" in most cases
        /// </summary>
        public static string ApplicationKey = "WeblogApp";
    }
}
