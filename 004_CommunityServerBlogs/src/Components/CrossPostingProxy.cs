using System;
using System.Net;
using System.Threading;
using System.Xml.Serialization;

using CookComputing.XmlRpc;
using CommunityServer;
using Valbeto.Common.Components;
using CommunityServer.Configuration;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	[Serializable]
	public class CrossPostingProxy : XmlRpcClientProtocol
	{
        private int settingsID;

		/// <summary>
		/// Only identifiers and references are captured here. The work runs later on a pool thread,
		/// where the request's CSContext is not available.
		/// </summary>
		public CrossPostingProxy(int settingsID, WeblogPost wp, CommunityServer.Components.CSContext ctx, ObjectState state)
		{
            this.settingsID = settingsID;
            post = wp;
            context = ctx;
            this.postState = state;
			this.UserAgent = TRequest.UserAgent;
			// set the timeout to 60 seconds
			this.Timeout = 60000;
			
			// Relaxes XML-RPC.NET's parsing so that responses from remote blogs that do not follow
			// the spec are still accepted.
			this.NonStandard = XmlRpcNonStandard.All;

			// Setup the proxy settings if there are any
			CSConfiguration config = CSConfiguration.GetConfig() ;
			// A proxy is configured only when a host is set. Bypass entries are comma separated,
			// and credentials are attached only when a username is present.
			if (config.ProxyHost != string.Empty)
			{
				WebProxy proxy = new WebProxy(config.ProxyHost, config.ProxyPort);
				if (config.ProxyBypassList != string.Empty)
					proxy.BypassList = config.ProxyBypassList.Split(',');
				proxy.BypassProxyOnLocal = config.ProxyBypassOnLocal;
				if (config.ProxyUsername != string.Empty)
					proxy.Credentials = new NetworkCredential(config.ProxyUsername, config.ProxyPassword);

				this.Proxy = proxy;
			}
		}

		/// <summary>
		/// Cross posts the blog to remote weblogs.
		/// </summary>
		public static void CrossPost(WeblogPost wp, ObjectState state)
		{
            CSContext context = CSContext.Current;
			CrossPostingProxy proxy = new CrossPostingProxy(context.SettingsID, wp, context, state);
            // Posting runs asynchronously, so the caller returns without waiting on the remote
            // blogs. Any failures are only logged.
            ManagedThreadPool.QueueUserWorkItem(proxy.CrossPost);
		}



        /// <summary>
        /// Makes a new post to a designated weblog using the MetaWeblog API.  Returns postid as a string.
        /// </summary>
		[XmlRpcMethod("metaWeblog.newPost",
			 Description="Makes a new post to a designated weblog using the MetaWeblog API. Returns postid as a string.")]
		public string newPost(string blogid, string username, string password, MetaWeblog.Post post, bool publish)
		{
			return (string) Invoke("newPost", new object[] { blogid, username, password, post, publish });
		}

        /// <summary>
        /// Updates and existing post to a designated weblog using the MetaWeblog API.  Returns true if completed.
        /// </summary>
        [XmlRpcMethod("metaWeblog.editPost",
			 Description="Updates and existing post to a designated weblog using the MetaWeblog API. Returns true if completed.")]
		public bool editPost(string postid, string username, string password, MetaWeblog.Post post, bool publish)
		{
			return (bool) Invoke("editPost", new object[] { postid, username, password, post, publish });
		}

        /// <summary>
        /// Retrieves an existing post using the MetaWeblog API.  Returns the MetaWeblog struct.
        /// </summary>
        [XmlRpcMethod("metaWeblog.getPost",
			 Description="Retrieves an existing post using the MetaWeblog API. Returns the MetaWeblog struct.")]
		public MetaWeblog.Post getPost(string postid, string username, string password)
		{
			return (MetaWeblog.Post) Invoke("getPost", new object[] { postid, username, password });
		}

        /// <summary>
        /// Deletes a post.
        /// </summary>
        [XmlRpcMethod("blogger.deletePost",
			 Description="Deletes a post.")]
		public bool deletePost(string appKey, string postid, string username, string password, bool publish)
		{
			return (bool) Invoke("deletePost", new object[] { appKey, postid, username, password, publish });
		}
        /// <summary>
        /// Determines whether this post can be cross posted.
        /// </summary>
        private bool CanCrossPost
        {
            // Requires a weblog, the post's cross-posting flag, and at least one remote setting.
            get { return ( weblog != null && post.EnableCrossPosting && weblog.CrossPostingSettings != null && weblog.CrossPostingSettings.Length > 0); }
        }

        /// <summary>
        /// Sends new posts to all remote weblogs on CrossPosting list.
        /// </summary>
        /// <param name="threadPoolState">State of the thread pool.</param>
        private void CrossPost(object threadPoolState)
		{
				//we have to create a new context manually for an async worker thread
			CSContext context = CSContext.Create(settingsID);
			context.User = post.User;
			// see if we should cross post
			if (! CanCrossPost)
				return;

			RemoteMetaBlogSettings[] remoteSettings = weblog.CrossPostingSettings;

			// if the crosspostingsettings is null, then we should just return
			if (remoteSettings == null)
				return;

			// Each remote blog is handled separately. The catches below log a failure and then
			// continue with the next entry.
			foreach (RemoteMetaBlogSettings s in remoteSettings)
			{
				if (s != null)
				{
					try
					{
						if (Globals.IsNullorEmpty(s.Url))
							throw new Exception("The cross posting URL was null or empty!");
                        // The same proxy instance is reused, so Url is reset for every remote blog
                        // before any call is made.
                        base.Url = s.Url;
						if (postState == ObjectState.Update)
						{
							// The remote post ID is stored in an extended attribute on the post,
							// keyed by the remote setting's ID.
							string postID = post.GetExtendedAttribute(s.ID.ToString());
							if (! Globals.IsNullorEmpty(postID))
							{
								MetaWeblog.Post remotePost = getPost(postID, s.Username, s.Password);
								if (! remotePost.Equals(null))
								{
									remotePost = UpdateExistingPost(remotePost, post, s.Message);
									editPost(postID, s.Username, s.Password, remotePost, post.IsApproved);
                                    string message = string.Format("Updated the remote weblog {0} for PostID {1}.", s.Url, post.PostID);
									EventLogs.Info(message,"Weblogs", 305, settingsID);
								}
								else
								{
                                    string message = string.Format("Could not updated the remote weblog {0} for PostID {1} because the remote PostID was not found in the extended attributes.", s.Url, post.PostID);
									EventLogs.Warn(message,"Weblogs", 305, settingsID);
								}
							}
							else
								postState = ObjectState.Create;
						}

						if (postState == ObjectState.Create)
						{
							MetaWeblog.Post newRemotePost = ConvertToNewPost(post, s.Message);
							string postID = newPost(s.AppKey, s.Username, s.Password, newRemotePost, post.IsApproved);

							// if the postid is not empty, then save it
							if (! Globals.IsNullorEmpty(postID))
							{
								// The remote ID is saved back to the local post so that later
								// updates and deletes can find it.
								post.SetExtendedAttribute(s.ID.ToString(), postID);
								WeblogDataProvider weblogDP = WeblogDataProvider.Instance();
								weblogDP.UpdatePost(post, post.User.UserID);
							}
							string message = string.Format("Cross-Posted Blog PostID {0} to {1}.", post.PostID, s.Url);
							EventLogs.Info(message,"Weblogs", 305, settingsID);
						}
						else if (postState == ObjectState.Delete)
						{
							string postID = post.GetExtendedAttribute(s.ID.ToString());
							if (! Globals.IsNullorEmpty(postID))
							{
								deletePost(s.AppKey, postID, s.Username, s.Password, true);
                                string message = string.Format("Deleted PostID {0} on the remote weblog {1}.", post.PostID, s.Url);
								EventLogs.Info(message,"Weblogs", 305, settingsID);
							}
							else
							{
                                string message = string.Format("Could not delete PostID {0} on the remote weblog {1} because the remote PostID was not found in the extended attributes.", post.PostID, s.Url);
								EventLogs.Warn(message,"Weblogs", 305, settingsID);
							}
						}
					}
					catch (XmlRpcException x)
					{
						string failed = string.Format("Cross-Post attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", s.Url, post.PostID, x.Message);
						EventLogs.Warn(failed, "Weblogs", 305,settingsID);
					}
					catch (Exception e)
					{
						string failed = string.Format("Cross-Post attempt to the url [{0}] failed for PostID {1}. Error message returned was: {2}.", s.Url, post.PostID, e.Message);
						EventLogs.Warn(failed, "Weblogs", 305, settingsID);
					}
				}
			}
		}

		/// <summary>
		/// Converts a post to a metaweblog post using new post settings.
		/// </summary>
		/// <param name="wp">The post.</param>
		/// <returns>MetaWeblog.Post</returns>
		private MetaWeblog.Post ConvertToNewPost(WeblogPost wp, string messageToAppend)
		{
			MetaWeblog.Post editPost = new MetaWeblog.Post();
			editPost.categories = wp.Categories;
			editPost.dateCreated = wp.UserTime;
			editPost.description = wp.Body;
			if (!Globals.IsNullorEmpty(messageToAppend))
				editPost.description = editPost.description + "\n" + messageToAppend;
			editPost.title = wp.Subject;
			return editPost;
		}

		/// <summary>
		/// Converts a post to a metaweblog post using updated post settings.
		/// </summary>
		/// <param name="wp">The post.</param>
		/// <returns>MetaWeblog.Post</returns>
		private MetaWeblog.Post UpdateExistingPost(MetaWeblog.Post p, WeblogPost wp, string messageToAppend)
		{
			// This overwrites the fields on the fetched remote post and keeps any other remote
			// fields unchanged.
			p.categories = wp.Categories;
			p.dateCreated = wp.UserTime;
			p.description = wp.Body;
			if (!Globals.IsNullorEmpty(messageToAppend))
				p.description = p.description + "\n" + messageToAppend;
			p.title = wp.Subject;
			return p;
		}

        private ObjectState postState = ObjectState.None;

        private Weblog weblog
        {
            get { return post.Weblog; }
        }
        
        #region Variables

		private WeblogPost post;
        private CSContext context;

		#endregion

    }
}
