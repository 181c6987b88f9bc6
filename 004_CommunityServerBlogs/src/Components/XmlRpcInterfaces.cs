/*
 * Declares the XML-RPC contracts of the blog endpoints for the CookComputing.XmlRpc library. Each
 * XmlRpcMethod attribute binds a wire method name to a .NET method, so clients call
 * "metaWeblog.newPost" while the server implements newPost. IMetaWeblog gathers the metaWeblog
 * calls and the blogger calls that those clients use, and IPingBack holds the single pingback
 * call. PingResult is the struct read back from a weblogUpdates ping.
 */
using CookComputing.XmlRpc;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The XML-RPC methods the MetaWeblog endpoint answers: the metaWeblog API plus the blogger
	/// methods that MetaWeblog clients also call.
	/// </summary>
	public interface IMetaWeblog
	{
		[XmlRpcMethod("metaWeblog.newPost", Description = "Makes a new post to a designated weblog using the MetaWeblog API. Returns postid as a string.")]
		string newPost(string blogid, string username, string password, MetaWeblog.Post post, bool publish);

		/// <summary>
		/// Only postid identifies the target here and in getPost; no blogid is passed, so the blog
		/// has to be found from the post.
		/// </summary>
		[XmlRpcMethod("metaWeblog.editPost", Description = "Updates and existing post to a designated weblog using the MetaWeblog API. Returns true if completed.")]
		bool editPost(string postid, string username, string password, MetaWeblog.Post post, bool publish);

		[XmlRpcMethod("metaWeblog.getPost", Description = "Retrieves an existing post using the MetaWeblog API. Returns the MetaWeblog struct.")]
		MetaWeblog.Post getPost(string postid, string username, string password);

		[XmlRpcMethod("metaWeblog.getCategories", Description = "Retrieves a list of valid categories for a post using the MetaWeblog API.")]
		MetaWeblog.CategoryInfo[] getCategories(string blogid, string username, string password);

		[XmlRpcMethod("metaWeblog.getRecentPosts", Description = "Retrieves a list of the most recent existing post using the MetaWeblog API.")]
		MetaWeblog.Post[] getRecentPosts(string blogid, string username, string password, int numberOfPosts);

		[XmlRpcMethod("metaWeblog.newMediaObject", Description = "Uploads a file to the weblog using the MetaWeblog API.")]
		MetaWeblog.MediaObjectInfo newMediaObject(string blogid, string username, string password, MetaWeblog.MediaObject mediaObject);

		/// <summary>
		/// The blogger methods take appKey as their first argument, ahead of the credentials,
		/// unlike the metaWeblog methods above.
		/// </summary>
		[XmlRpcMethod("blogger.getUsersBlogs", Description = "Returns information on all the blogs a given user is a member.")]
		MetaWeblog.BlogInfo[] getUsersBlogs(string appKey, string username, string password);

		[XmlRpcMethod("blogger.deletePost", Description = "Deletes a post.")]
		bool deletePost(string appKey, string postid, string username, string password, bool publish);

		[XmlRpcMethod("blogger.getUserInfo", Description = "Returns information about the user.")]
		MetaWeblog.UserInfo getUserInfo(string appKey, string username, string password);
	}

	/// <summary>The XML-RPC method the pingback endpoint answers.</summary>
	public interface IPingBack
	{
		[XmlRpcMethod("pingback.ping", Description = "Notifies the server that a link has been added to sourceURI, pointing to targetURI.")]
		string Ping(string sourceURI, string targetURI);
	}

	/// <summary>The struct a weblogUpdates ping service answers with: flerror true when the ping failed.</summary>
	[XmlRpcMissingMapping(MappingAction.Ignore)]
	public struct PingResult
	{
		/// <summary>
		/// Nullable so that, with missing members ignored, a reply lacking flerror leaves it null
		/// rather than reading as false.
		/// </summary>
		public bool? flerror;
		/// <summary>
		/// Null when the reply carries no message.
		/// </summary>
		public string message;
	}
}
