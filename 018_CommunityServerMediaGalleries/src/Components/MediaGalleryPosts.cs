using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Components;
using System.IO;
using System.Web.Caching;
using Valbeto.Glow;


namespace CommunityServer.MediaGalleries.Components
{
    public static class MediaGalleryPosts
    {

		public static void FormatPost(MediaGalleryPost post)
		{
			// The formatted body is reset from the raw body before the hooks, so formatting
			// plugins always start from unformatted text.
			post.FormattedBody = post.Body;

			// Invoke the PrePost Hook for the instantiated FormatPlugin
			CSEvents.PrePost(post, ObjectState.Create, ApplicationType.MediaGallery);

			// Invoke the BeforePost Hook causing any instantiated library plugins to receive a BeforePost notification
			CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.MediaGallery);
		}

		/// <summary>
		/// Creates a comment/reply to the post specified.
		/// </summary>
		/// <param name="parentPostID">References the ID of the post that is parent to the comment.</param>
		/// <param name="comment">Contains the comment's post data.</param>
		/// <returns>The newly added comment</returns>
		public static MediaGalleryPost CreateComment(int parentPostID, MediaGalleryPost comment)
		{
			// The parent is read before the comment inherits its section, thread and subject; a
			// missing parent fails here before anything is written.
			MediaGalleryPost parentPost = GetMediaGalleryPost(parentPostID);
			if (Globals.IsNullorEmpty(comment.Subject))
			{
				comment.Subject = ResourceManager.GetString("CreateEditPost_ReplyPrePend") + parentPost.Subject;
			}
			
			comment.SectionID		= parentPost.SectionID;
			comment.ThreadID		= parentPost.ThreadID;
			comment.ParentID		= parentPost.PostID;
			comment.PostDate		= DateTime.Now;
			comment.UserID			= CSContext.Current.User.UserID;
			comment.AuthorID		= comment.UserID;
			comment.MediaGalleryPostType			= MediaGalleryPostType.Comment;

			FormatPost(comment);

			MediaGalleryDataProvider.Instance().CreateMediaGalleryPost(comment);
			// Passing -1 as category clears only post-level and query caches, not category
			// entries.
			ClearMediaGalleryPostCache(comment.SectionID, -1, comment.PostID);

			CSEvents.AfterPost(comment, ObjectState.Create, ApplicationType.MediaGallery);

			return comment;
		}

		/// <summary>
		/// Creates a new Post.
		/// </summary>
		/// <param name="sectionID">The ID of the MediaGallery that this post will belong to.</param>
		/// <param name="post">A MediaGalleryPost object containing the bulk of the MediaGallery's post data.</param>
		/// <returns>The newly added post</returns>
		public static MediaGalleryPost CreateFile(int sectionID, MediaGalleryPost post, Guid postAttachmentID)
		{

			CSContext csContext = CSContext.Current;

			post.SectionID = sectionID;
			post.PostDate = DateTime.Now;
			post.Username = csContext.User.Username;
			post.UserID = csContext.User.UserID;
			post.AuthorID			= csContext.User.UserID;
			post.MediaGalleryPostType = MediaGalleryPostType.File;

			FormatPost(post);

            MediaGalleryDataProvider _dataProvider = MediaGalleryDataProvider.Instance();

			_dataProvider.CreateMediaGalleryPost(post);
			// Categories and the attachment are handled only when the provider assigned a PostID;
			// otherwise only AfterPost runs.
			if (post.PostID > 0)
			{
				if (post.Categories != null)
				{
					MediaGalleryDataProvider.Instance().UpdateMediaGalleryPostCategories(post.SectionID, post.PostID, post.Categories);	
					PostCategories.ExpireCategoryCache(post.SectionID);

					foreach(string item in post.Categories)
					{
						PostCategory category = PostCategories.GetCategory(item, post.SectionID, true);
						if (category is not null)
						{
							ClearMediaGalleryPostCache(post.SectionID, category.CategoryID, -1);
						}
					}
				}

				// Get a reference to the temporary file
				PostAttachment attachment = PostAttachments.ToggleTemporary(postAttachmentID, post.Subject, post.PostID, post.SectionID, csContext.User.UserID);
				if (post.Subject == null || post.Subject == string.Empty)
				{
					post.Subject = attachment.FileName;
				}
				post.Attachment = attachment;
				post.AttachmentFilename = attachment.FileName;
				// Length is cast to int, so a file of 2 GB or more does not keep its size in
				// FileSize.
				post.FileSize = (int)attachment.Length;

				
				// Update runs the PrePost and BeforePost hooks again, this time with
				// ObjectState.Update.
				Update(post);
				ClearMediaGalleryPostCache(post.SectionID, -1, post.PostID);
			}

			CSEvents.AfterPost(post, ObjectState.Create, ApplicationType.MediaGallery);

			return post;
		}

		/// <summary>
		/// Updates a file
		/// </summary>
		/// <remarks>File replacements will delete the previous file so that the new file is visible in the proper bucket.</remarks>
		/// <param name="post"></param>
		/// <param name="postAttachmentID"></param>
		public static void UpdateFile(MediaGalleryPost post, Guid postAttachmentID)
		{
			// The old attachment is removed before the new one is attached, as the summary states.
			PostAttachments.Delete(post.PostID);

			// Get a reference to the temporary file
			PostAttachment attachment = PostAttachments.ToggleTemporary(postAttachmentID, post.Subject, post.PostID, post.SectionID, CSContext.Current.User.UserID);
			if (post.Subject == null || post.Subject == string.Empty)
			{
				post.Subject = attachment.FileName;
			}
			post.Attachment = attachment;
			post.AttachmentFilename = attachment.FileName;
			post.FileSize = (int)attachment.Length;

			Update(post);
		}

		/// <summary>
		/// Updates a post.
		/// </summary>
		/// <param name="post">The post that will be updated.</param>
        public static void Update(MediaGalleryPost post)
        {
			post.FormattedBody = post.Body;
			
			// Invoke the PrePost Hook for the instantiated FormatPlugin
			CSEvents.PrePost(post, ObjectState.Update, ApplicationType.MediaGallery);

			// Invoke the BeforePost Hook causing any instantiated library plugins to receive a BeforePost notification
			CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.MediaGallery);

			MediaGalleryDataProvider.Instance().UpdateMediaGalleryPost(post, CSContext.Current.User.UserID);
			if (post.Categories != null)
			{
				MediaGalleryDataProvider.Instance().UpdateMediaGalleryPostCategories(post.SectionID, post.PostID, post.Categories);	
				PostCategories.ExpireCategoryCache(post.SectionID);

				foreach(string item in post.Categories)
				{
					PostCategory category = PostCategories.GetCategory(item, post.SectionID, true);
					if (category is not null)
					{
						ClearMediaGalleryPostCache(post.SectionID, category.CategoryID, -1);
					}
				}
			}

			ClearMediaGalleryPostCache(post.SectionID, -1, post.PostID);

			// Invoke any other event hooks, i.e. ActivityLog, AnalyzePost, RSS Feed...
			CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.MediaGallery);
        }

		/// <summary>
		/// Deletes a post.
		/// </summary>
		/// <param name="post">The post that will be deleted.</param>
		public static void Delete(MediaGalleryPost post)
		{
			// Delete any file attachments associated with the post.

			if (post.MediaGalleryPostType == MediaGalleryPostType.File)
			{
				// Delete any attachments for this file post

				PostAttachments.Delete(post.PostID);
				// File posts are deleted by thread, while comments are deleted by PostID alone.
				MediaGalleryDataProvider.Instance().DeleteMediaGalleryPost(post.SectionID, post.ThreadID);
			}
			else
			{
				MediaGalleryDataProvider.Instance().DeletePost(post.PostID, CSContext.Current.User.UserID);
			}

			ClearMediaGalleryPostCache(post.SectionID, -1, post.PostID);
		}

		public static MediaGalleryPost GetRandomMediaGalleryPost(int sectionID, int categoryID)
		{
			string key = "RandomMediaGalleryPost-MediaGallery:" + sectionID + "-Category:" + categoryID;

			int postID = -1;

			CSContext context = CSContext.Current;
			// The choice is kept in the request items, so every call in one request with the same
			// section and category returns the same post.
			if (!context.Items.Contains(key))
			{

				MediaGalleryThreadQuery mediaGalleryQuery = new MediaGalleryThreadQuery();

				mediaGalleryQuery.SectionID = sectionID;
				mediaGalleryQuery.PageIndex = 0;
				// All approved files are loaded so the pick is uniform over the whole gallery or
				// category.
				mediaGalleryQuery.PageSize = 999999;
				mediaGalleryQuery.ApplicationPostType	= MediaGalleryPostType.File;
				mediaGalleryQuery.OnlyApproved = true;

				if (categoryID > 0)
				{
					mediaGalleryQuery.CategoryID = categoryID;
				}

				List<Post> threads = GetMediaGalleryPosts(mediaGalleryQuery).Threads;
				if ((threads is not null) && (threads.Count > 0))
				{
					Random rnd = new Random();
					int r = rnd.Next(0, threads.Count);

					MediaGalleryPost post = (MediaGalleryPost)threads[r];

					context.Items.Add(key, post.PostID);

					return post;
				}
			}
			else
			{
				postID = (int)context.Items[key];
			}


			// The -1 default means no post was chosen, which happens when the query found no
			// files.
			if (postID == -1)
				return null;

			return GetMediaGalleryPost(sectionID, postID);
		}
		
		public static MediaGalleryPost GetMediaGalleryPost(string applicationKey, int postID)
		{
			return GetMediaGalleryPost(postID);
		}
        
		public static MediaGalleryPost GetMediaGalleryPost(int sectionID, int postID)
		{
            return GetMediaGalleryPost(postID);
		}
        
		public static MediaGalleryPost GetMediaGalleryPost(int postID)
		{
			return GetMediaGalleryPost(postID, true);
		}

		public static MediaGalleryPost GetMediaGalleryPost(int postID, bool useCache)
		{
			CSContext context = CSContext.Current;
			User user = Users.GetUser(true);
			string key = string.Format("MediaGalleryPost-Site:{0}MediaGalleryPostID:{1}", context.SiteSettings.SettingsID, postID);
			// The request item is checked first, then the shared cache unless bypassed, then the
			// provider; a provider result is stored per request even when caching is off.
			MediaGalleryPost post = context.Items[key] as MediaGalleryPost;
			if (post == null)
			{
				if (useCache)
				{
					post = CSCache.Get(key) as MediaGalleryPost;
				}

				if (post == null)
				{
                    post = MediaGalleryDataProvider.Instance().GetMediaGalleryPost(postID, user.UserID);
					context.Items.Add(key, post);
					if (useCache)
					{
						CSCache.Insert(key, post, CSCache.MinuteFactor, CacheItemPriority.BelowNormal);
					}
				}
			}

			// Approval is checked on every return, including cache hits: anonymous users are
			// redirected to login and others need the gallery or group administrator right for a
			// hub section.
			if (post is not null && !post.IsApproved && user.IsAnonymous)
			{
				context.Context.Response.Redirect(Globals.GetSiteUrls().Login, true);
			}
			else if (post is not null && !post.IsApproved && post.Section.Hub is null && ! user.IsMediaGalleryAdministrator)
			{
				throw new CSException(CSExceptionType.PostModerated);
			}
			else if (post is not null && !post.IsApproved && post.Section.Hub is not null && ! user.IsGroupAdministrator)
			{
				throw new CSException(CSExceptionType.PostModerated);
			}

			return post;
		}

		public static ThreadSet GetMediaGalleryPosts(MediaGalleryThreadQuery query)
		{
			return GetMediaGalleryPosts(query, true);
		}

		public static ThreadSet GetMediaGalleryPosts(MediaGalleryThreadQuery query, bool cacheable)
		{
			return GetMediaGalleryPosts(query, cacheable, false);
		}

		public static ThreadSet GetMediaGalleryPosts(MediaGalleryThreadQuery query, bool cacheable, bool isAggregate)
		{
			CSContext context = CSContext.Current;
			
			// The key includes the role cache key, so users with different roles never share a
			// cached result set.
			string key = cacheable ? string.Format("MediaGalleryPostQuery-{0}{1}", query.Key(context.SettingsID, ApplicationType.MediaGallery), context.RolesCacheKey) : null;

			ThreadSet posts = null;
			if (cacheable)
			{
				posts = CSCache.Get(key) as ThreadSet;
			}

			if (posts is null)
			{
				posts = MediaGalleryDataProvider.Instance().GetMediaGalleryPosts(query);
				if (cacheable)
				{
					// Aggregate results are cached for five minutes at High priority so they are
					// evicted after single-gallery queries.
					CSCache.Insert(key, posts, CSCache.MinuteFactor * 5, isAggregate ? CacheItemPriority.High : CacheItemPriority.BelowNormal);
				}
			}

			return posts;
		}

		/// <summary>
		/// Invalidates or clears cache entities related to a MediaGalleryPost.
		/// </summary>
		/// <param name="sectionID">The ID of the MediaGallery the MediaGalleryPost belongs to.</param>
		/// <param name="categoryID">The category ID the MediaGalleryPost or MediaGalleryPosts are assigned to.</param>
		/// <param name="postID">The ID of the MediaGalleryPost to invalidate.</param>
		/// <remarks>
		/// MediaGallery post cache by nature is simple to invalidate as a post can only come from one MediaGallery, as opposed
		/// to the Weblog Post cache where a post can also exist in another client within a server setup.
		/// </remarks>
		public static void ClearMediaGalleryPostCache(int sectionID, int categoryID, int postID)
		{
			CSContext context = CSContext.Current;

			// If there is a specific postID then let's clear those caches associated with the post.
			if (postID != -1)
			{
				CSCache.Remove(string.Format("MediaGalleryPost-Site:{0}MediaGalleryPostID:{1}", context.SiteSettings.SettingsID, postID));
				CSCache.Remove(string.Format("MediaGalleryPostCategories-Site:{0}-MediaGalleryPostID:{1}", context.SiteSettings.SettingsID, postID));

				//Clear the cache for all post queries
				CSCache.RemoveByPattern("MediaGalleryPostQuery\\-.*");

				MediaGalleries.ExpireCache();
			}

			if (categoryID != -1)
			{
				CSCache.Remove(string.Format("MediaGalleryPost-Site:{0}MediaGallery:{1}Category:{2}", context.SiteSettings.SettingsID, sectionID, categoryID));

				CSCache.RemoveByPattern(string.Format("MediaGalleryPostCategories\\-Site:{0}-MediaGalleryPostID:[0-9]*", context.SiteSettings.SettingsID));
				CSCache.RemoveByPattern("MediaGalleryPostQuery\\-.*");
			}

			// These two entries are removed on every call, whatever IDs are passed.
			CSCache.Remove("CreateMediaGalleryPostAccess");
			CSCache.Remove(string.Format("MediaGalleryPostSortBy-Site:{0}-MediaGallery:{1}-Category:{2}", context.SiteSettings.SettingsID, sectionID, categoryID));
		}

		/// <summary>
		/// Gets a list of the post's categories.
		/// </summary>
		/// <param name="post">The post whose categories will be retrieved.</param>
		/// <returns>The post's categories.</returns>
		public static List<PostCategory> GetMediaGalleryPostCategories(MediaGalleryPost post)
		{
			return GetMediaGalleryPostCategories(post, true);
		}

		/// <summary>
		/// Gets a list of the post's categories.
		/// </summary>
		/// <param name="post">The post whose categories will be retrieved.</param>
		/// <param name="useCache">Optionally bypasses the cache and retrieves the value directly from the data source.</param>
		/// <returns>The post's categories.</returns>
		public static List<PostCategory> GetMediaGalleryPostCategories(MediaGalleryPost post, bool useCache)
		{
			CSContext context = CSContext.Current;
			string key = "MediaGalleryPostCategories-Site:" + context.SiteSettings.SettingsID + "-MediaGalleryPostID:" + post.PostID;
			List<PostCategory> categories = context.Items[key] as List<PostCategory>;
			if (categories == null)
			{
				if (useCache)
				{
					categories = CSCache.Get(key) as List<PostCategory>;
				}
				if (categories == null)
				{
					categories = MediaGalleryDataProvider.Instance().GetMediaGalleryPostCategories(post.PostID);
					context.Items.Add(key, categories);
					if (useCache)
					{
						CSCache.Insert(key, categories, CSCache.MinuteFactor, CacheItemPriority.BelowNormal);
					}
				}
			}
			return categories;
		}

		public static bool ValidateFileStorageQuota(MediaGallery mediaGallery, PostAttachment newAttachment)
		{
			return ValidateFileStorageQuota(mediaGallery, null, newAttachment);
		}

		public static bool ValidateFileStorageQuota(MediaGallery mediaGallery, MediaGalleryPost post, PostAttachment newAttachment)
		{
			// A quota of zero or less means no storage limit.
			long quota = mediaGallery.TotalFileSizeQuota;

			if (quota > 0)
			{
				long usage = mediaGallery.DiskUsage;
				// For an existing post its current file size is subtracted, so a replacement
				// counts only the size difference; for example usage 900, old file 100 and new
				// file 150 give 950.
				if (post is not null && post.PostID > 0)
					usage -= post.FileSize;

				if ((usage + newAttachment.Length) > quota)
					return false;
			}

			return true;
		}

		public static bool ValidateFileCountQuota(MediaGallery mediaGallery)
		{
			// A count quota of zero or less means unlimited; otherwise one more file must fit, so
			// 10 files against a quota of 10 fails.
			return mediaGallery.FileCountQuota <= 0 || mediaGallery.TotalThreads + 1 <= mediaGallery.FileCountQuota;
		}

		public static int GetNextPostID(int postID)
		{
			MediaGalleryDataProvider _dataProvider = MediaGalleryDataProvider.Instance();
			return _dataProvider.GetNextPostID(postID);
		}

		public static int GetPreviousPostID(int postID)
		{
			MediaGalleryDataProvider _dataProvider = MediaGalleryDataProvider.Instance();
			return _dataProvider.GetPreviousPostID(postID);
		}
	}
}
