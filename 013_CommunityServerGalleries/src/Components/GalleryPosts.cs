/*
 * Stores, changes, deletes and reads gallery pictures and their comments through
 * GalleryDataProvider, raising CSEvents hooks around each write. A new picture passes through
 * ProcessAttachment for the image checks, size, embedded comments and JPEG metadata, then
 * PostFormatting, then the provider and category updates. After that, CreatePictureData saves the
 * binary to the data store, to disk, or to both, as AttachmentSettings allow. Reads are memoised
 * for the request in CSContext.Items, or across requests in CSCache. Writes call
 * ClearPicturesCache to drop the gallery's CSCache entries.
 */
namespace CommunityServer.Galleries.Components
{
	using System;
	using System.Web;
	using System.Web.Mail;
	using System.IO;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using CommunityServer.Components;
	using Valbeto.CommunityServer.MetadataExtractor;
	using Valbeto.CommunityServer.MetadataExtractor.Imaging.Jpeg;

	/// <summary>
	/// Used to load and save gallery pictures to the data store
	/// </summary>
	public class GalleryPosts
	{
		/// <summary>
		/// Allows any leading digits, then requires at least one non-digit, then at most 224
		/// further non-newline characters. So "2024" fails and "2024a" passes.
		/// </summary>
		public static readonly String PostNamePattern = "^[0-9]*[^0-9].{0,224}$";

		/// <summary>
		/// Runs formatting and the BeforePost handlers on the post, but writes nothing to the data
		/// provider.
		/// </summary>
		public static void PreviewFormat( GalleryPost post )
		{
			PostFormatting(post);

			// Raise BeforeCreate event (the equivalent of PrePost)
			//
			CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.Gallery);

		}

		public static void CreatePicture(int galleryID, GalleryPost post, PostAttachment pictureData)
		{
			CreatePicture(galleryID, post, pictureData, true);
		}

		/// <summary>
		/// ProcessAttachment runs before PostFormatting because it may fill Body from embedded
		/// image comments and Subject from the file name. Formatting then derives FormattedBody
		/// from those values.
		/// </summary>
		public static void CreatePicture(int galleryID, GalleryPost post, PostAttachment pictureData, bool formatPost)
		{
			var metadata = new Valbeto.CommunityServer.MetadataExtractor.Metadata();
			CSContext csContext = CSContext.Current;

			post.SectionID = galleryID;
			post.Username = csContext.User.Username;
			post.UserID = csContext.User.UserID;
			post.AuthorID = csContext.User.UserID;
			post.Attachment = pictureData;

			ProcessAttachment(post, ref metadata, pictureData);

			if (formatPost)
				GalleryPosts.PostFormatting(post);

			// When the attachment did not pass as a picture, nothing is stored and no events are
			// raised.
			if(post.IsPicture) {
				CSEvents.PrePost(post, ObjectState.Create, ApplicationType.Gallery);

				GalleryDataProvider dp = GalleryDataProvider.Instance();

				// Only PostID 0 creates a new record. Any other value, including -1, deletes the
				// stored picture data and goes through UpdatePicture instead.
				if(post.PostID == 0) {
					CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.Gallery);
					dp.CreatePicture(post);
				}
				else {
					DeletePictureData(post);
					UpdatePicture(post);
				}

				// Insert categories
				if(post.PostID > 0) {
					if(post.Categories != null) {
						GalleryDataProvider.Instance().UpdatePictureCategories(post.SectionID, post.PostID, post.Categories);
						PostCategories.ExpireCategoryCache(post.SectionID);

						foreach(string category in post.Categories) {
							PostCategory postCategory = PostCategories.GetCategory(category, post.SectionID, true);

							if(postCategory != null)
								ClearPicturesCache(post.SectionID, postCategory.CategoryID, -1);
						}
					}

					// Add RAW and IPTC metadata dictionary
					if(metadata.GetDirectoryCount() > 0)
						dp.UpdatePictureMetadata(post.PostID, metadata);

					// Add picture data
					pictureData.Content = CSEvents.BeforePostAttachment(pictureData, pictureData.Content, ObjectState.Create, ApplicationType.Gallery);
					// Content is the stream that BeforePostAttachment handlers returned, which may
					// differ from the uploaded one.
					CreatePictureData(post, pictureData);
					CSEvents.AfterPostAttachment(pictureData, ObjectState.Create, ApplicationType.Gallery);

					// Caches are cleared last so that readers do not reload a picture whose data
					// is still being written.
					ClearPicturesCache(post.SectionID, -1, post.PostID);
					CSEvents.AfterPost(post, ObjectState.Create, ApplicationType.Gallery);
				}
			}
		}


		/// <summary>
		/// Creates the picture approved and with no categories.
		/// </summary>
		public static GalleryPost CreatePicture(PostAttachment pictureData)
		{
			return CreatePicture(pictureData, true, null);
		}

		/// <summary>
		/// Builds a new image post from the target gallery's defaults and the current user, stores
		/// it, and then scales it with the gallery's thumbnail settings.
		/// </summary>
		public static GalleryPost CreatePicture(PostAttachment pictureData, bool makeApproved, string categories)
		{
			Gallery gallery = Galleries.GetGallery(pictureData.SectionID);

			if(gallery == null)
				throw new CSException(CSExceptionType.GalleryNotFound, string.Format("Cannot add photo to {0} - Section Not Found", pictureData.SectionID));

			GalleryPost post = new GalleryPost();
			post.Username = CSContext.Current.User.Username;

			post.SectionID = gallery.SectionID;
			post.ParentID = 0;
			post.GalleryPostType = GalleryPostType.Image;
			post.PostID = -1;
			post.Subject = "";
			post.Excerpt = "";
			post.Body = "";
			post.PostType = PostContentType.GraphicFile;
			post.FormattedBody = null;
			// Each flag takes the gallery default only when the matching override is on; otherwise
			// it is false.
			post.IsLocked = gallery.EnableRssCommentsOverride ? gallery.EnableRssCommentsDefault : false;
			post.IsApproved = makeApproved;
			post.EnableRatings = gallery.EnableRatingsOverride ? gallery.EnableRatingsDefault : false;
			post.EnableTrackBacks = gallery.EnableTrackbacksOverride ? gallery.EnableTrackbacksDefault : false;
			post.EnableOrderPrints = gallery.EnableOrderPrintsOverride ? gallery.EnableOrderPrintsDefault : false;
			post.EnableAllOwnerNotification = false;

			if(categories != null && categories.Length > 0)
				post.Categories = categories.Split(',');

			post.PostDate = System.DateTime.Now;
			post.UserTime = UserTime.ConvertToUserTime(post.PostDate);

			CreatePicture(post.SectionID, post, pictureData);
			// Scaling runs after storage, so the post has its ID and stored data by then.
			ImageHandling.ScalePicture(post, gallery.GetThumbnailSettings());

			return post;
		}

		public static void UpdatePicture(GalleryPost post)
		{
			UpdatePicture(post, true);
		}

		/// <summary>
		/// Raises PrePost and BeforePost, saves the post as the current user, replaces the
		/// categories when Categories is non-null, clears the caches, and then raises AfterPost.
		/// </summary>
		public static void UpdatePicture(GalleryPost post, bool formatPost)
		{
			CSContext csContext = CSContext.Current;

			if(formatPost)
				PostFormatting(post);

			CSEvents.PrePost(post, ObjectState.UpdateSave, ApplicationType.Gallery);
			CSEvents.BeforePost(post, ObjectState.UpdateSave, ApplicationType.Gallery);

			GalleryDataProvider.Instance().UpdatePicture(post, csContext.User.UserID);

			if(post.Categories != null) {
				GalleryDataProvider.Instance().UpdatePictureCategories(post.SectionID, post.PostID, post.Categories);
				PostCategories.ExpireCategoryCache(post.SectionID);

				foreach(string category in post.Categories) {
					PostCategory postCategory = PostCategories.GetCategory(category, post.SectionID, true);

					if(postCategory != null)
						ClearPicturesCache(post.SectionID, postCategory.CategoryID, -1);
				}
			}

			ClearPicturesCache(post.SectionID, -1, post.PostID);
			CSEvents.AfterPost(post, ObjectState.UpdateSave, ApplicationType.Gallery);
		}


		/// <summary>
		/// Removes the file, the cache files and the attachment row before the picture record. The
		/// record is deleted by ThreadID, not PostID.
		/// </summary>
		public static void DeletePicture(GalleryPost galleryPost)
		{
			CSEvents.PrePost(galleryPost, ObjectState.Delete, ApplicationType.Gallery);
			CSEvents.BeforePost(galleryPost, ObjectState.Delete, ApplicationType.Gallery);

			DeletePictureData(galleryPost);

			GalleryDataProvider.Instance().DeletePicture(galleryPost.SectionID, galleryPost.ThreadID);
			ClearPicturesCache(galleryPost.SectionID, -1, galleryPost.PostID);

			CSEvents.AfterPost(galleryPost, ObjectState.Delete, ApplicationType.Gallery);
		}

		/// <summary>
		/// On the first call in a request, loads every published image in the gallery and picks one
		/// at random. The ID is kept in Items, so later calls in the same request return the same
		/// picture through GetPicture. An empty result stores nothing, so each call repeats the
		/// query and returns null.
		/// </summary>
		public static GalleryPost GetRandomPicture(int galleryID, int categoryID)
		{
			CSContext context = CSContext.Current;

			string key = "RandomPicture-Gallery:" + galleryID.ToString() + "-Category:" + categoryID;

			int pictureID = -1;
			GalleryThreadQuery query;

			if(!context.Items.Contains(key))
			{
				query = new GalleryThreadQuery();
				query.SectionID = galleryID;
				query.PageIndex = 0;
				// The large page size fetches the whole gallery in one page, so the random index
				// can cover all pictures.
				query.PageSize = 999999;
				query.ApplicationPostType =	GalleryPostType.Image;
				query.PublishedFilter = GalleryPostPublishedFilter.Published;

				// A categoryID of zero or less leaves the query unfiltered by category.
				if(categoryID > 0)
					query.CategoryID = categoryID;

				List<Post> pictures = GalleryPosts.GetPictures(query).Threads;

				if(pictures != null && pictures.Count > 0)
				{
					Random random = new Random();
					int index = random.Next(0, pictures.Count);

					GalleryPost picture = (GalleryPost) pictures[index];

					context.Items.Add(key, picture.PostID);

					return picture;
				}
			}
			else
				pictureID = (int) context.Items[key];

			if(pictureID == -1)
				return null;

			return GetPicture(pictureID);
		}

		/// <summary>
		/// Returns the first published image under the gallery's own sort settings. The sort fields
		/// are part of the key, so a change of sort order gives a different entry.
		/// </summary>
		public static GalleryPost GetFirstPicture(int galleryID, int categoryID)
		{
			CSContext context = CSContext.Current;

			Gallery gallery =  Galleries.GetGallery(galleryID);

			string key = string.Format("FirstPicture-Gallery:{0}-Category:{1}-SortBy:{2}-SortOrder:{3}", galleryID, categoryID, gallery.ThreadSortBy, gallery.ThreadSortOrder);

			int pictureID;
			GalleryThreadQuery query;

			if(!context.Items.Contains(key))
			{
				query = new GalleryThreadQuery();
				query.SectionID = galleryID;
				query.CategoryID = categoryID;
				query.ApplicationPostType = GalleryPostType.Image;
				query.PageSize = 1;
				query.SortBy = gallery.ThreadSortBy;
				query.SortOrder = gallery.ThreadSortOrder;
				query.PublishedFilter = GalleryPostPublishedFilter.Published;

				ThreadSet set = GalleryPosts.GetPictures(query);

				if(set.TotalRecords > 0)
					pictureID = set.Threads[0].PostID;
				else
					pictureID = -1;

				// -1 is stored when nothing is found, so later calls in the request return null
				// without querying again.
				context.Items.Add(key, pictureID);
			}
			else
				pictureID = (int) context.Items[key];

			if(pictureID == -1)
				return null;

			return GetPicture(pictureID);
		}

		/// <summary>
		/// Memoises the picture in CSContext.Items for the current request only. The key combines
		/// the site, the picture ID and whether categories were loaded. Passing flush drops the
		/// entry first, which forces a reload from the provider.
		/// </summary>
		public static GalleryPost GetPicture(int pictureID, bool flush, bool includeCategories)
		{
			CSContext context = CSContext.Current;
			int userID = context.User.UserID;

			string key = string.Format("Picture-Site:{0}PictureID:{1}:Categories:{2}", context.SiteSettings.SettingsID, pictureID, includeCategories);

			if(flush)
				context.Items.Remove(key);

			GalleryPost photo = context.Items[key] as GalleryPost;

			if(photo == null)
			{
				photo = GalleryDataProvider.Instance().GetPicture(pictureID, userID, includeCategories);
				context.Items.Add(key, photo);
			}

			return photo;
		}

		public static GalleryPost GetPicture(int pictureID, bool flush)
		{
			return GetPicture(pictureID, flush, true);
		}

		public static GalleryPost GetPicture(int pictureID)
		{
			return GetPicture(pictureID, false);
		}

		/// <summary>
		/// Finds a picture by post name in an active section. It bypasses CSCache and memoises only
		/// a found post for the request, so a miss is queried again on every call.
		/// </summary>
		public static GalleryPost GetPicture(string name)
		{
			CSContext context = CSContext.Current;

			string key = string.Format("Picture-Site:{0}PictureName:{1}", context.SiteSettings.SettingsID, name);

			GalleryPost post = context.Items[key] as GalleryPost;

			if(post == null)
			{
				GalleryThreadQuery query = new GalleryThreadQuery();
				query.PostName = name;
				query.RequireSectionIsActive = true;
				query.IncludeCategories = true;

				ThreadSet ts = GalleryPosts.GetPictures(query, false);

				if(ts.TotalRecords > 0)
				{
					post = (GalleryPost) ts.Threads[0];
					context.Items.Add(key, post);
				}
			}

			return post;
		}

		public static ThreadSet GetPictures(GalleryThreadQuery query)
		{
			return GetPictures(query, true);
		}

		public static ThreadSet GetPictures(GalleryThreadQuery query, bool cacheable)
		{
			return GetPictures(query, cacheable, false);
		}

		/// <summary>
		/// The cache key adds the user's role key to the query key, so users with different roles
		/// get separate result sets. Entries live five minutes, with High priority for aggregate
		/// queries and BelowNormal otherwise. A call that is not cacheable always queries the
		/// provider.
		/// </summary>
		public static ThreadSet GetPictures(GalleryThreadQuery query, bool cacheable, bool isAggregate)
		{
			CSContext context = CSContext.Current;
			string key = cacheable ? query.Key + context.RolesCacheKey : null;

			ThreadSet threadSet = null;

			if(cacheable)
				threadSet = CSCache.Get(key) as ThreadSet;

			if(threadSet == null)
			{
				threadSet = GalleryDataProvider.Instance().GetPictures(query);

				if(cacheable)
					CSCache.Insert(key, threadSet, CSCache.MinuteFactor * 5, isAggregate ? System.Web.Caching.CacheItemPriority.High : System.Web.Caching.CacheItemPriority.BelowNormal);
			}

			return threadSet;
		}

		/// <summary>
		/// A pictureID of -1 skips the single-picture entry. The gallery-wide removal runs on every
		/// call, and categoryID is not read.
		/// </summary>
		public static void ClearPicturesCache(int galleryID, int categoryID, int pictureID)
		{
			CSContext context = CSContext.Current;

			if(pictureID != -1)
				CSCache.Remove("Picture-Site:" + context.SiteSettings.SettingsID.ToString() + "PictureID:" + pictureID);

			CSCache.RemoveByPattern("Pictures-S:" + galleryID.ToString());
		}

		/// <summary>
		/// This is called after CreatePicture()
		/// </summary>
		/// <param name="galleryPost"></param>
		/// <param name="pictureData"></param>
		private static void CreatePictureData(GalleryPost galleryPost, PostAttachment pictureData)
		{
			// A new file, one with HasDateCreated, is saved with its content when the data store
			// is enabled. Otherwise only a copy with Content null is saved, which records the
			// attachment without its bytes.
			if(GalleryConfiguration.Instance().AttachmentSettings.EnableDataStoreStorage && pictureData.HasDateCreated)
				// save attachment passed in if it is a new file
				CommonDataProvider.Instance().AddPostAttachment(galleryPost, pictureData);
			else
			{
				// save copy of attachment passed in
				PostAttachment attachmentCopy = new PostAttachment(pictureData);
				attachmentCopy.Content = null;

				CommonDataProvider.Instance().AddPostAttachment(galleryPost, attachmentCopy);
			}

			// The file is written from the original attachment, so its stream content reaches disk
			// whichever branch ran above.
			if(GalleryConfiguration.Instance().AttachmentSettings.EnableFileSystemStorage)
				CreateDataFile(galleryPost, pictureData);
		}

		/// <summary>
		/// A missing storage location is logged and the method returns without writing. Any failure
		/// while writing is logged as a permission error and is not rethrown. The stream is closed
		/// in every case.
		/// </summary>
		private static void CreateDataFile(GalleryPost galleryPost, PostAttachment pictureData)
		{
			if(!GalleryConfiguration.Instance().AttachmentSettings.FileSystemStorageLocationExists)
			{
				new CSException(CSExceptionType.FileSystemStorageFailure, "Gallery storage directory does not exist and could not create (" + GalleryConfiguration.Instance().AttachmentSettings.FileSystemStorageLocation + ")").Log();
				return;
			}

			FileStream originalStream = null;
			string fileName = GalleryConfiguration.Instance().AttachmentSettings.GetLocalFileName(galleryPost);

			try
			{
				// FileMode.Create overwrites an existing file of the same name.
				originalStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);

				int blockSize = 1024 * 256;
				byte[] block = new byte[blockSize];

				// Rewinds the stream, because earlier steps such as the image checks and metadata
				// reading have already consumed it.
				pictureData.Content.Position = 0;

				int read = 0;
				while((read = pictureData.Content.Read(block, 0, blockSize)) > 0)
				{
					originalStream.Write(block, 0, read);
				}
				originalStream.Flush();
			}
			catch
			{
				new CSException(CSExceptionType.FileSystemStorageFailure, "Permission to save picture denied (" + fileName + ")").Log();
			}
			finally
			{
				if(originalStream != null)
				{
					originalStream.Close();
				}
			}
		}

		/// <summary>
		/// Deletes the local original, then the cache files, then the attachment row.
		/// Cache-deletion failures are swallowed; IO and security errors are logged first. The row
		/// is always deleted.
		/// </summary>
		private static void DeletePictureData(GalleryPost galleryPost)
		{
			string fileName = GalleryConfiguration.Instance().AttachmentSettings.GetLocalFileName(galleryPost);

			if(File.Exists(fileName))
				File.Delete(fileName);

			try
			{
				GalleryConfiguration.Instance().CacheSettings.LegacyClearStorage(galleryPost.SectionID, galleryPost.PostID);
				GalleryConfiguration.Instance().CacheSettings.DeleteAttachmentFromDisk(galleryPost);
			}
			catch(IOException ioex)
			{
				new CSException(CSExceptionType.FileSystemStorageFailure, "DeletePictureData: Permission to delete cache file denied.", ioex).Log();
			}
			catch(System.Security.SecurityException secex)
			{
				new CSException(CSExceptionType.FileSystemStorageFailure, "DeletePictureData: Permission to delete cache file denied.", secex).Log();
			}
			catch {}

			CommonDataProvider.Instance().DeletePostAttachment(galleryPost.PostID);
		}

		public static PostAttachment GetPictureData(GalleryPost post)
		{
			return GalleryConfiguration.Instance().AttachmentSettings.GetAttachment (post);
		}

		public static void EnsureDirectOriginalFile(GalleryPost post)
		{
			// The returned attachment is discarded.
			string fileName = GalleryConfiguration.Instance().AttachmentSettings.GetLocalFileName(post);

			if(!File.Exists(fileName))
			{
				GetPictureData(post);
			}
		}

		public static List<PostCategory> GetPictureCategories(GalleryPost galleryPost)
		{
			return GalleryDataProvider.Instance().GetPictureCategories(galleryPost.PostID);
		}

		public static void UpdatePictureMetadata(int postID, Metadata metadata)
		{
			GalleryDataProvider.Instance().UpdatePictureMetadata(postID, metadata);
		}

		/// <summary>
		/// Memoises metadata for the request, keyed by post ID.
		/// </summary>
		public static Metadata GetPictureMetadata(int postID)
		{
			CSContext context = CSContext.Current;

			string key = "PictureMetadata-PostID:" + postID;
			Metadata metaData = context.Items[key] as Metadata;

			if (metaData == null)
			{
				metaData = GalleryDataProvider.Instance().GetPictureMetadata(postID);
				context.Items.Add(key, metaData);
			}

			return metaData;
		}

		public static PostSet GetTrackedThreadsByUser(int GalleryID, int UserID)
		{
			GalleryDataProvider dp = GalleryDataProvider.Instance();
			return dp.GetThreadsTrackedByUser(GalleryID, UserID);
		}

		/// <summary>
		/// Checks to validate if a gallery has not called past its insertion quota
		/// </summary>
		/// <returns><c>bool</c> true is gallery may be inserted into, false is gallery's quota has been reached</returns>
		public static bool VaildateDiskQuota(Gallery g)
		{
			return ValidateDiskQuota(g, 0);
		}

		public static bool ValidateDiskQuota(Gallery g, long length)
		{
			int DiskLimit = g.GetActiveQuota(GalleryQuotaType.Disk);
			bool isValid = false;

			try
			{
				// A limit of -1 means unlimited. With a limit of 1000 and usage of 900, a length
				// of 100 passes (1000 <= 1000), while 101 fails. Any exception leaves the result
				// false.
				isValid = ((length + g.DiskUsage) <= DiskLimit) || DiskLimit == -1;
			}
			catch {}

			return isValid;
		}

		public static bool ValidateImageQuota(Gallery g)
		{
			int ImageLimit = g.GetActiveQuota(GalleryQuotaType.Image);
			bool isValid = false;

			// The comparison is strict. With a limit of 10, a PostCount of 9 passes and 10 fails;
			// -1 means unlimited.
			isValid = ((ImageLimit - g.PostCount) > 0) || ImageLimit == -1;

			return isValid;
		}


		/// <summary>
		/// Uses the post's ParentID as the ID of the picture being commented on.
		/// </summary>
		public static GalleryPost Add(GalleryPost gp, User user)
		{
			gp.UserID = user.UserID;
			return CreateComment(gp.ParentID, gp);
		}

		/// <summary>
		/// Attaches the comment to the picture's thread, with the picture as parent, before
		/// formatting and saving it.
		/// </summary>
		public static GalleryPost CreateComment(int pictureID, GalleryPost post)
		{
			GalleryPost photo = GetPicture(pictureID);

			post.ThreadID = photo.ThreadID;
			post.ParentID = photo.PostID;
			post.FormattedBody = post.Body;

			PostFormatting(post);
			CSEvents.PrePost(post, ObjectState.Create, ApplicationType.Gallery);
			CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.Gallery);

			GalleryDataProvider.Instance().CreateComment(post);

			CSEvents.AfterPost(post, ObjectState.Create, ApplicationType.Gallery);

			return post;
		}

		public static void ApproveComment(int postID)
		{
			GalleryDataProvider.Instance().ApprovePost(postID, CSContext.Current.User.UserID);
		}

		public static void DeleteComment(int postID)
		{
			GalleryDataProvider.Instance().DeletePost(postID, CSContext.Current.User.UserID);
		}

		public static PostSet GetPostSet(GalleryThreadQuery query)
		{
			GalleryDataProvider dataProvider = GalleryDataProvider.Instance();

			// Changes the caller's query so that it returns full threads of images and comments,
			// without categories.
			query.ApplicationPostType = (GalleryPostType)(GalleryPostType.Comment | GalleryPostType.Image);
			query.IncludeCategories = false;
			query.ReturnFullThread = true;

			return dataProvider.GetPosts(query);
		}

		internal static void ProcessEmails(GalleryPost post)
		{
			if(post.IsPostEnabled && post.EnableExternalNotificatons)
			{
				if(post.GalleryPostType != GalleryPostType.Image)
				{
					GalleryPost photo = GetPicture(post.ParentID);
				}
			}
		}

		/// <summary>
		/// Throws ArgumentException on a bad name. It HTML-encodes SubmittedUserName on every call,
		/// so a post should pass through once: "&amp;" becomes "&amp;amp;" and then
		/// "&amp;amp;amp;".
		/// </summary>
		internal static void PostFormatting(GalleryPost post)
		{
			CSContext context = CSContext.Current;

			// Verify Post Name format
			if(post.HasName && !Regex.IsMatch(post.Name, PostNamePattern, RegexOptions.IgnoreCase))
				throw new ArgumentException(string.Format("Invalid Post Name format. Must match pattern {0}", PostNamePattern));

			post.SubmittedUserName = Globals.HtmlEncode(post.SubmittedUserName);

			// The client address is recorded only for new posts (PostID <= 0) in web requests, and
			// only when IP tracking is on.
			if(post.PostID <= 0 && context.IsWebRequest && context.SiteSettings.EnableTrackPostsByIP)
			{
				string addr = context.Context.Request.UserHostAddress;

				if(addr != null)
					post.UserHostAddress = addr;
			}

			// An image keeps a FormattedBody that is already set, for example one from
			// ProcessAttachment. Comments always take FormattedBody from Body.
			if(post.GalleryPostType == GalleryPostType.Image)
			{
				if(Globals.IsNullorEmpty(post.FormattedBody))
					post.FormattedBody = post.Body;
			}
			else
				post.FormattedBody = post.Body;

			// Make sure we only track published posts.
			// If the ever tracked flag is already true, then it cannot go back to false, or else we'll get multiple sends on unapproved->approved
			if(post.IsPostEnabled && !post.EverTracked)
			{
				post.EverTracked = true;
				post.EnableExternalNotificatons = true;
			}
		}

		/// <summary>
		/// ImageInfo reads the attachment stream. Embedded comments are collected only when Body is
		/// exactly empty; a null Body does not count. When the check passes, the method sets the
		/// MIME type and size and reads JPEG metadata into the ref argument. It also defaults an
		/// empty Subject to the file name.
		/// </summary>
		internal static void ProcessAttachment(GalleryPost post, ref Valbeto.CommunityServer.MetadataExtractor.Metadata metadata, PostAttachment pictureData)
		{
			// If there is nothing in the body we want to pull comments out of the picture
			ImageInfo ii = new ImageInfo(pictureData.Content);
			if(post.Body == string.Empty)
				ii.CollectComments = true;
			else
				ii.CollectComments = false;

			if(post.IsPicture && ii.Check())
			{
				// Program cached comments into body
				if(ii.CollectComments && ii.Comments != null)
				{
					foreach(string comment in ii.Comments)
						post.Body += comment;

					post.FormattedBody = post.Body;
				}

				// Set info on Post
				pictureData.ContentType = ii.MimeType;
				// CreatePicture assigns post.Attachment from pictureData, so these sizes land on
				// the same attachment.
				post.Attachment.Width = ii.Width;
				post.Attachment.Height = ii.Height;

				// Extract EXIF data
				try
				{
					// Rewinds the stream because Check has read it. Metadata failures are ignored,
					// leaving the caller's metadata unchanged.
					pictureData.Content.Position = 0;
					if(ii.Format == ImageInfo.FORMAT_JPEG)
						metadata = JpegMetadataReader.ReadMetadata(pictureData.Content);
				}
				catch {}

				// If subject is empty, default it to the file name
				if(Globals.IsNullorEmpty(post.Subject))
					post.Subject = pictureData.FileName;
			}
		}
	}
}
