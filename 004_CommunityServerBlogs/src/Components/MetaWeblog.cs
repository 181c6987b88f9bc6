/*
 * Exposes blog posting, editing, listing, deletion, categories, media upload and account lookups
 * over XML-RPC, and maps the wire structs declared at the bottom onto the platform's WeblogPost,
 * Weblog and User objects. Every public endpoint first calls ValidateUser. On success,
 * ValidateUser stores the matched user in CSContext.Current.User, and the permission checks and
 * writes that follow read that shared context, so validation must come first. Most endpoints then
 * load the weblog and check PostSection permission for that user before touching data. Failures
 * reach the client as XmlRpcFaultException, with code 2 for a non-unique post name and 0 for
 * everything else, while ConvertToPost reverses the "more" split that incoming posts get.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public class MetaWeblog : CookComputing.XmlRpc.XmlRpcService, IMetaWeblog
	{

		public MetaWeblog()
		{
		}

		/// <summary>
		/// Adds a new entry to a weblog
		/// </summary>
		public string newPost(string blogid, string username, string password, Post post, bool publish)
		{
			// A false result, including one caused by an exception inside validation, ends in the
			// "User does not exist" fault at the bottom.
			if (ValidateUser(username, password))
			{
                CSContext csContext = CSContext.Current;
				// The client's blogid is looked up directly, and AccessCheck then refuses the call
				// if the validated user may not post to this weblog.
				Weblog weblog = Weblogs.GetWeblog(blogid);
				Permissions.AccessCheck(weblog, Permission.PostSection, csContext.User);

				// New posts take their settings from the weblog's defaults, and comments are
				// turned off by locking the post when the blog's comment default is off.
				WeblogPost wpost = new WeblogPost();
				wpost.BlogPostType = BlogPostType.Post;
				wpost.PostType = PostContentType.HTML;

				wpost.SectionID = weblog.SectionID;
				wpost.PostConfig = weblog.DefaultPostConfig;
				wpost.EnableRatings = weblog.EnableRatingsDefault;
				wpost.EnableTrackBacks = weblog.EnableTrackbacksDefault;
				wpost.EnableAllOwnerNotification = weblog.EnableAllOwnerNotification;
				wpost.FeedbackNotificationType = weblog.FeedbackNotificationType;
                wpost.ModerationType = weblog.ModerationTypeDefault;
				wpost.EnableCrossPosting = weblog.EnableCrossPostingDefault;
				wpost.IsLocked = !weblog.EnableCommentsDefault;

				// publish maps onto approval, so publish=false saves the post unapproved.
				wpost.IsApproved = publish;
				wpost.Body = post.description;
				// Titles are HTML-decoded before storing, and ConvertToPost later returns Subject
				// without re-encoding it.
				wpost.Subject = Globals.HtmlDecode(post.title);
				wpost.Categories = post.categories;
				wpost.Excerpt = post.mt_excerpt;
				// Only a null slug keeps the post's existing Name; an empty slug string is still
				// assigned.
				wpost.Name = post.wp_slug != null ? post.wp_slug : wpost.Name;

				// Extended text is joined to the description with a <!--more--> marker and flagged
				// with text_more, which ConvertToPost uses to split it again; description "Intro"
				// with mt_text_more "Rest" is stored as "Intro<!--more-->Rest".
				if (!string.IsNullOrEmpty(post.mt_text_more))
				{
					wpost.Body = string.Format("{0}<!--more-->{1}", post.description, post.mt_text_more);
					wpost.SetExtendedAttribute("text_more", true.ToString());
				}
				else
					wpost.Body = post.description;
                                                    
                try
                {
                    // A DateTime.MinValue date, or any exception while assigning it, falls back to
                    // the current user time; PostDate is then derived from UserTime as server
                    // time.
                    if (post.dateCreated != DateTime.MinValue)
                        wpost.UserTime = post.dateCreated;
                    else
                        wpost.UserTime = UserTime.CurrentUserTime;
                }
                catch
                {
                    wpost.UserTime = UserTime.CurrentUserTime;
                }
                wpost.PostDate = UserTime.ConvertToServerTime(wpost.UserTime);

                int id;
				// Add reports the new id through the out parameter, and success needs both an id
				// other than -1 and an OK result.
				BlogPostResults results = WeblogPosts.Add(wpost, csContext.User, out id);

				if (id != -1 && results == BlogPostResults.OK)
					return id.ToString();
				else if (results == BlogPostResults.DuplicationName)
					throw new CookComputing.XmlRpc.XmlRpcFaultException(2, "Sorry, but the name of this post is not unique and the post was not saved");
				else
					throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "The post could not be added");
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Updates an existing post
		/// </summary>
		public bool editPost(string postid, string username, string password, Post post, bool publish)
		{
			if (ValidateUser(username, password))
			{
				// postid must parse as an int or int.Parse throws; permission is then checked
				// against the blog that owns the post, taken from its SectionID.
				WeblogPost wpost = WeblogPosts.GetPost(int.Parse(postid), true, false, false);

				Weblog weblog = Weblogs.GetWeblog(wpost.SectionID, true);
				Permissions.AccessCheck(weblog, Permission.PostSection, CSContext.Current.User);

				wpost.Categories = post.categories;
                wpost.Excerpt = post.mt_excerpt;
                wpost.Name = post.wp_slug != null ? post.wp_slug : wpost.Name;


                // Unlike newPost, the else branch resets text_more to false, so removing the
                // extended text also stops ConvertToPost from splitting the body.
                if (!string.IsNullOrEmpty(post.mt_text_more))
				{
					wpost.Body = string.Format("{0}<!--more-->{1}", post.description, post.mt_text_more);
                    wpost.SetExtendedAttribute("text_more", true.ToString());
				}
				else
				{
					wpost.Body = post.description;
                    wpost.SetExtendedAttribute("text_more", false.ToString());
				}

				wpost.Subject = Globals.HtmlDecode(post.title);
				wpost.IsApproved = publish;
				wpost.FormattedBody = null; //need to reset formatted body

                // Only a date other than MinValue replaces the stored UserTime; otherwise the
                // existing time is kept and PostDate is recomputed from it.
                try
                {
                    if (post.dateCreated != DateTime.MinValue)
                        wpost.UserTime = post.dateCreated;
                }
                catch { }
                wpost.PostDate = UserTime.ConvertToServerTime(wpost.UserTime);
                
				// Only a duplicate-name result becomes a fault; any other result returns true.
				if (WeblogPosts.Update(wpost) == BlogPostResults.DuplicationName)
					throw new CookComputing.XmlRpc.XmlRpcFaultException(2, "Sorry, but the name of this post is not unqiue and the post was not saved");

				return true;
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Gets an existing post
		/// </summary>
		public Post getPost(string postid, string username, string password)
		{
			if (ValidateUser(username, password))
			{
				// As in editPost, permission is checked against the blog that owns the post rather
				// than against a client-supplied blog.
				WeblogPost wpost = WeblogPosts.GetPost(int.Parse(postid), true, false, false);

				Weblog weblog = Weblogs.GetWeblog(wpost.SectionID, true);
				Permissions.AccessCheck(weblog, Permission.PostSection, CSContext.Current.User);

				return ConvertToPost(wpost);
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Returns an array of categories
		/// </summary>
		public CategoryInfo[] getCategories(string blogid, string username, string password)
		{
			if (ValidateUser(username, password))
			{
				Weblog weblog = Weblogs.GetWeblog(blogid, true);
				Permissions.AccessCheck(weblog, Permission.PostSection, CSContext.Current.User);

				System.Collections.Generic.List<PostCategory> cats = PostCategories.GetCategories(weblog.SectionID, true);

				System.Collections.ArrayList catsRet = new System.Collections.ArrayList(cats.Count);
				BlogUrls urls = BlogUrls.Instance();
				// CategoryInfo is a struct, so each ArrayList.Add boxes a copy and reusing c
				// across iterations leaves earlier entries intact.
				CategoryInfo c = new CategoryInfo();

				foreach (PostCategory cat in cats)
				{
					// description and title both carry the category name, and both URLs are made
					// absolute with Globals.FullPath.
					c.categoryid = cat.CategoryID.ToString();
					c.description = cat.Name;
					c.title = cat.Name;
					c.htmlUrl = Globals.FullPath(urls.IndividualCategoryPage(weblog.ApplicationKey, cat.CategoryID));
                    c.rssUrl = Globals.FullPath(urls.Rss(weblog.ApplicationKey, cat.CategoryID));
					catsRet.Add(c);
				}

                return catsRet.ToArray(typeof(CategoryInfo)) as CategoryInfo[];
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Gets an array of recent posts limited to numberOfPosts.
		/// </summary>
        public Post[] getRecentPosts(string blogid, string username, string password, int numberOfPosts)
		{
			if (ValidateUser(username, password))
			{
				Weblog weblog = Weblogs.GetWeblog(blogid, true, false);
				Permissions.AccessCheck(weblog, Permission.PostSection, CSContext.Current.User);

				BlogThreadQuery threadQuery = BlogThreadQuery.CreateNewSingleBlogQuery(weblog.SectionID);
				// Only entries of type Post are listed, and because only page 0 is read,
				// numberOfPosts caps the count returned.
				threadQuery.BlogPostType = BlogPostType.Post;
				threadQuery.PublishedFilter = BlogPostPublishedFilter.All; //should show unpublished too
				threadQuery.PageSize = numberOfPosts; //set the number of posts we want to get
				threadQuery.PageIndex = 0; //setting paging doesn't seem to be supported, so make sure we start at page 0


				ThreadSet ts = WeblogPosts.GetBlogThreads(threadQuery, false);

				System.Collections.ArrayList posts = new System.Collections.ArrayList(ts.Threads.Count);
				foreach (WeblogPost wpost in ts.Threads)
					posts.Add(ConvertToPost(wpost));

				return (Post[])posts.ToArray(typeof(Post));
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Adds a new media object.
		/// </summary>
        public MediaObjectInfo newMediaObject(string blogid, string username, string password, MediaObject mediaObject)
		{
			if (ValidateUser(username, password))
			{
				Weblog weblog = Weblogs.GetWeblog(blogid, true, false);
				Permissions.AccessCheck(weblog, Permission.PostSection, CSContext.Current.User);

                // Uploads are refused with a fault when blog file storage is disabled in
                // WeblogConfiguration.
                if (!WeblogConfiguration.Instance().EnableBlogFileStorage)
                    throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "Blog file storage not allowed");

                try
                {
                    // A null bits array or an empty name skips the upload and falls through to the
                    // "Invalid file" fault below.
                    if (mediaObject.bits != null && !Globals.IsNullorEmpty(mediaObject.name))
                    {
                        // Only the last path segment is kept as the file name, so
                        // "images/photos/pic.png" becomes "pic.png".
                        if (mediaObject.name.Contains("/")) {
                            var splitObject = mediaObject.name.Split('/');
                            mediaObject.name = (splitObject != null && splitObject.Length > 0)? splitObject[splitObject.Length-1] : mediaObject.name;
                        }

                        // The name returned by AddFile is the one used to fetch the stored file
                        // again for its URL.
                        string name = WeblogFiles.AddFile(weblog.ApplicationKey, mediaObject.bits, string.Empty, mediaObject.name);
                        WeblogFile file = WeblogFiles.GetFile(weblog.ApplicationKey, string.Empty, name);
                        MediaObjectInfo info = new MediaObjectInfo();
                        info.url = Globals.FullPath(file.URL);
                        
                        return info;
                    }
                }
                catch (Exception e) { EventLogs.Warn("An error occurred while uploading a file via MetaWeblogAPI NewMediaObject.",
                    "Blog File Storage", 320, e, CSContext.Current.SettingsID); }

				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "Invalid file");
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Gets all the blogs a user has access to
		/// </summary>
		public BlogInfo[] getUsersBlogs(string appKey, string username, string password)
		{
			if (ValidateUser(username, password))
			{
				System.Collections.ArrayList blogs = new System.Collections.ArrayList();
				CSContext csContext = CSContext.Current;

				// An ApplicationKey in the request query string narrows the result to that single
				// blog, or to none if the blog is missing or the user lacks PostSection permission
				// on it.
				if (!string.IsNullOrEmpty(csContext.QueryString[WeblogQueryStringProperties.ApplicationKey]))
				{
					Weblog weblog = Weblogs.GetWeblog(csContext.QueryString[WeblogQueryStringProperties.ApplicationKey]);
					if (weblog != null && weblog.ValidatePermissions(weblog, Permission.PostSection, csContext.User, null))
					{
						BlogInfo blogInfo = new BlogInfo();
						blogInfo.blogid = weblog.ApplicationKey;
						blogInfo.blogName = weblog.Name;
						blogInfo.url = Globals.FullPath(BlogUrls.Instance().HomePage(weblog.ApplicationKey));
						blogs.Add(blogInfo);
					}
				}
				else
				{
					// Without the key, every weblog the user may post to is listed, followed by
					// the permitted blogs inside the user's permitted hubs.
					PagedSet<Weblog> weblogs = Weblogs.GetWeblogs(true, false, false);
					Collection<Weblog> permittedBlogs = Weblogs.FilterByAccessControl(weblogs.Items, Permission.PostSection, CSContext.Current.User);

					BlogInfo blogInfo;
					foreach (Weblog weblog in permittedBlogs)
					{
						blogInfo = new BlogInfo();
						blogInfo.blogid = weblog.ApplicationKey;
						blogInfo.blogName = weblog.Name;
						blogInfo.url = Globals.FullPath(BlogUrls.Instance().HomePage(weblog.ApplicationKey));
						blogs.Add(blogInfo);
					}

					//Add the hub blogs, too.
					PagedSet<Hubs.Components.Hub> hubs = Hubs.Components.Hubs.GetHubs(true, false, false);
					Collection<Hubs.Components.Hub> permittedHubs = Hubs.Components.Hubs.FilterByAccessControl(hubs.Items, Permission.PostSection, CSContext.Current.User);
						foreach (Hubs.Components.Hub hub in permittedHubs)
						{

							//Fetch blogs in the hub
							PagedSet<Weblog> hubWeblogs =
								Weblogs.GetWeblogs(
									new SectionQuery
										{
											HubSectionID = hub.SectionID,
											ApplicationType = ApplicationType.Weblog
										}, csContext, false, false);
							if (hubWeblogs == null || hubWeblogs.TotalItems == 0)
								continue;

							Collection<Weblog> hubBlogs = Weblogs.FilterByAccessControl(hubWeblogs.Items, Permission.PostSection, csContext.User);
							foreach (Weblog weblog in hubBlogs)
							{
								// Only the hub loop skips inactive blogs, and hub blogs take their
								// URL from HubBlog instead of HomePage.
								if(!weblog.IsActive)
									continue;
			
								blogInfo = new BlogInfo();
								blogInfo.blogid = weblog.ApplicationKey;
								blogInfo.blogName = weblog.Name;
								blogInfo.url = Globals.FullPath(BlogUrls.Instance().HubBlog(weblog.ApplicationKey));
								blogs.Add(blogInfo);
							}
					}
				}

                // The list holds only BlogInfo values, so ToArray(typeof(BlogInfo)) yields an
                // array that the cast accepts.
                return (MetaWeblog.BlogInfo[])blogs.ToArray(typeof(BlogInfo));
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Permanently removes a post from a weblog
		/// </summary>
		public bool deletePost(string appKey, string postid, string username, string password, [CookComputing.XmlRpc.XmlRpcParameterAttribute(Description = "Where applicable, this specifies whether the weblog should be republished after the post has been deleted.")] bool publish)
		{
			if (ValidateUser(username, password))
			{
                CSContext csContext = CSContext.Current;
				WeblogPost wpost = WeblogPosts.GetPost(int.Parse(postid), true, false, false);
				Weblog weblog = Weblogs.GetWeblog(wpost.SectionID);
				// The post itself is passed to AccessCheck along with the weblog and user, and the
				// delete is recorded under the validated user's id.
				Permissions.AccessCheck(weblog, Permission.PostSection, csContext.User, wpost);
				WeblogPosts.Delete(wpost, csContext.User.UserID);

				return true;
			}
			else
				throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}

		/// <summary>
		/// Gets a users non-secured information such as name and email
		/// </summary>
		public UserInfo getUserInfo(string appKey, string username, string password)
		{
			if (ValidateUser(username, password))
			{
				CSContext csContext = CSContext.Current;
				// A null context user falls through to the same fault as a failed login.
				if (csContext.User != null)
				{
					User user = csContext.User;
					UserInfo info = new UserInfo();

					// userid carries the login name, first and last names are always sent empty,
					// and every other field becomes "" rather than null when unset.
					info.userid = user.Username;
					info.firstname = "";
					info.lastname = "";

					if (!Globals.IsNullorEmpty(user.Email))
						info.email = user.Email;
					else
						info.email = "";

					// The nickname is filled only when the user has enabled a display name and
					// that name is not empty.
					if (user.EnableDisplayName && !Globals.IsNullorEmpty(user.DisplayName))
						info.nickname = user.DisplayName;
					else
						info.nickname = "";

					if (!Globals.IsNullorEmpty(user.Profile.WebAddress))
						info.url = user.Profile.WebAddress;
					else
						info.url = "";

					return info;
				}
			}

			throw new CookComputing.XmlRpc.XmlRpcFaultException(0, "User does not exist");
		}


		/// <summary>
		/// Builds a temporary User carrying the credentials for Users.ValidUser; on Success, the
		/// full user is loaded by name into CSContext.Current.User, which later steps of each
		/// endpoint read, and any exception counts as a failed login.
		/// </summary>
		protected bool ValidateUser(string username, string password)
		{
			try
			{
				User u = new User();
				u.Username = username;
				u.Password = password;
				LoginUserStatus status = Users.ValidUser(u);
				if (status == LoginUserStatus.Success)
				{
					CSContext.Current.User = Users.GetUser(-1, u.Username, false, false);
					return true;
				}
			}
			catch { }
			return false;
		}

		private string[] GetCategories(int postID)
		{
			return null;
		}

		protected Post ConvertToPost(WeblogPost wp)
		{
			Post post = new Post();

			post.categories = wp.Categories;
            // dateCreated returns the user time, which is the value newPost and editPost store
            // from the client.
            post.dateCreated = wp.UserTime;

			// Only posts flagged text_more are split at the first <!--more-->, where 11 is the
			// marker's length, so "Intro<!--more-->Rest" yields description "Intro" and
			// mt_text_more "Rest".
			if (wp.GetBool("text_more", false))
			{
				int moreIndex = wp.Body.IndexOf("<!--more-->");

				if (moreIndex >= 0)
				{
					post.description = wp.Body.Substring(0, moreIndex);
					post.mt_text_more = wp.Body.Substring(moreIndex + 11);
				}
			}

			// Without the flag, without a marker, or with the marker at index 0, description falls
			// back to the whole body.
			if(string.IsNullOrEmpty(post.description))
				post.description = wp.Body;

            // link and permalink both get the same post URL from BlogUrls.
            post.link = BlogUrls.Instance().Post(wp);		//linkTitle could be used
            post.permalink = post.link;
            post.postid = wp.PostID.ToString();
            post.title = wp.Subject;
            post.wp_slug = wp.Name;

			return post;
		}


		#region structs

		//
		// For documentation on the meaning of this structure please review:
		//   http://www.xmlrpc.com/metaWeblogApi
		//   http://msdn.microsoft.com/library/en-us/cowebsdk/htm/html_library_home.asp
		// 
		[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
		public struct Post
		{
			/// <summary>
			/// Required when posting.
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Error), CookComputing.XmlRpc.XmlRpcMember(Description = "Required when posting.")]
			public DateTime dateCreated;
			/// <summary>
			/// Required when posting.
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Error), CookComputing.XmlRpc.XmlRpcMember(Description = "Required when posting.")]
			public string description; // The main body of the post.
			/// <summary>
			/// Required when posting.
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Error), CookComputing.XmlRpc.XmlRpcMember(Description = "Required when posting.")]
			public string title; // Post title.
			/// <summary>
			/// The struct-level Ignore lets clients omit members, but dateCreated, description and
			/// title use Error mapping, so a missing value makes deserialization fail; members
			/// without a Name in XmlRpcMember travel under their field names.
			/// </summary>
			public string[] categories; // List of categories this post is filed under
			public Enclosure enclosure; // A media object enclosed with the post
			public string link; // URL of the post on the server
			public string permalink; // A permanent link to the post on the server
			/// <summary>
			/// Not required when posting. Depending on server may be either string or integer. Use Convert.ToInt32(postid) to treat as integer or Convert.ToString(postid) to treat as string
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMember(Description = "Not required when posting. Depending on server may be either string or integer. Use Convert.ToInt32(postid) to treat as integer or Convert.ToString(postid) to treat as string")]
			public object postid; // Unique ID in the database
			public Source source; // Where the post comes from. (conditional to original being weblog aggregator)
			public string userid; // User ID of the person who filed the post

			/// <summary>
			/// Optional when posting.
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMember(Description = "Optional when posting.")]
			public string mt_excerpt;
			/// <summary>
			/// Optional when posting.
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMember(Description = "Optional when posting.")]
			public string wp_slug;
			/// <summary>
			/// Optional when posting.
			/// </summary>
			[CookComputing.XmlRpc.XmlRpcMember(Description = "Optional when posting.")]
			public string mt_text_more;
		}

		public struct Category
		{
			public string categoryId;
			public string categoryName;
		}

		[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
		public struct Source
		{
			public string name; // source of the post
			public string url; // RSS url of syndication source
		}

		/// <summary>
		/// bits holds the file data as a byte array, which XML-RPC carries as base64.
		/// </summary>
		[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
		public struct MediaObject
		{
			public string name; // filename of media object
			public string type; // file content type of media object
			public byte[] bits; // file data of media object
		}


		[CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
		public struct Enclosure
		{
			public int length; // number of bytes in enclosure
			public string type; // MIME type for enclosure
			public string url; // URL where enclosure can be downloaded
		}

        [Serializable]
        public struct CategoryInfo
        {
            public string description;
            public string htmlUrl;
            public string rssUrl;
            public string title;
            public string categoryid;
        }

        [Serializable]
		public struct MediaObjectInfo
		{
			public string url;
		}

		/// <summary>
		/// blogid is the weblog's ApplicationKey, the value clients later send back as blogid to
		/// the other endpoints.
		/// </summary>
		public struct BlogInfo
		{
			public string blogid;
			public string url;
			public string blogName;
		}

		/// <summary>
		/// Filled by getUserInfo, which uses empty strings instead of nulls for missing values.
		/// </summary>
		public struct UserInfo
		{
			public string userid;
			public string firstname;
			public string lastname;
			public string nickname;
			public string email;
			public string url;
		}

		#endregion
	}
}
