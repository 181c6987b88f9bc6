using System;
using System.Collections.Generic;
using System.Web.Caching;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// Creates, reads, updates and deletes the file gallery's entries. An entry's file is uploaded
	/// first as a temporary attachment and joined to the entry when it is saved.
	/// </summary>
	public static class Entries
	{
		/// <summary>Runs the pre-save formatting (modules on PrePost/BeforePost) over the body.</summary>
		public static void FormatPost(Entry entry)
		{
			entry.FormattedBody = entry.Body;
			CSEvents.PrePost(entry, ObjectState.Create, ApplicationType.FileGallery);
			CSEvents.BeforePost(entry, ObjectState.Create, ApplicationType.FileGallery);
		}

		/// <summary>The current user must be allowed to post in the current folder.</summary>
		public static void CreateEntryAccessCheck()
		{
			CSContext csContext = CSContext.Current;
			Folder folder = Folders.GetFolder(csContext.SectionID);
			Permissions.AccessCheck(folder, Permission.Post, csContext.User);
		}

		/// <summary>
		/// Saves a new entry in the folder, then joins the temporary attachment to it (an empty Guid
		/// for none); an entry without a subject takes the file's name.
		/// </summary>
		public static Entry Create(int sectionID, Entry entry, Guid postAttachmentID)
		{
			CSContext csContext = CSContext.Current;

			entry.SectionID = sectionID;
			entry.PostDate = DateTime.Now;
			entry.Username = csContext.User.Username;
			entry.UserID = csContext.User.UserID;
			entry.AuthorID = csContext.User.UserID;

			FormatPost(entry);
			FileGalleryDataProvider.Instance().CreateEntry(entry);

			if (entry.PostID > 0)
			{
				if (postAttachmentID != Guid.Empty)
					AttachFile(entry, postAttachmentID);
				Update(entry);
			}

			CSEvents.AfterPost(entry, ObjectState.Create, ApplicationType.FileGallery);
			return entry;
		}

		public static void Update(Entry entry)
		{
			Update(entry, Guid.Empty);
		}

		/// <summary>Saves the entry; a temporary attachment (not an empty Guid) replaces its file.</summary>
		public static void Update(Entry entry, Guid postAttachmentID)
		{
			if (postAttachmentID != Guid.Empty)
			{
				PostAttachments.Delete(entry.PostID);
				AttachFile(entry, postAttachmentID);
			}

			entry.FormattedBody = entry.Body;
			CSEvents.PrePost(entry, ObjectState.Update, ApplicationType.FileGallery);
			CSEvents.BeforePost(entry, ObjectState.Update, ApplicationType.FileGallery);

			FileGalleryDataProvider.Instance().UpdateEntry(entry, CSContext.Current.User.UserID);
			if (entry.Categories != null)
			{
				FileGalleryDataProvider.Instance().UpdateEntryCategories(entry.SectionID, entry.PostID, entry.Categories);
				PostCategories.ExpireCategoryCache(entry.SectionID);
			}

			ClearEntryCache(entry.PostID);
			CSEvents.AfterPost(entry, ObjectState.Update, ApplicationType.FileGallery);
		}

		private static void AttachFile(Entry entry, Guid postAttachmentID)
		{
			PostAttachment attachment = PostAttachments.ToggleTemporary(postAttachmentID, entry.Subject, entry.PostID, entry.SectionID, CSContext.Current.User.UserID);
			if (Globals.IsNullorEmpty(entry.Subject))
				entry.Subject = attachment.FileName;
			entry.Attachment = attachment;
			entry.AttachmentFilename = attachment.FileName;
			entry.FileSize = (int)attachment.Length;
		}

		/// <summary>Deletes the entry with its file and comments.</summary>
		public static void Delete(Entry entry)
		{
			PostAttachments.Delete(entry.PostID);
			FileGalleryDataProvider.Instance().DeleteEntry(entry.SectionID, entry.ThreadID);
			ClearEntryCache(entry.PostID);
		}

		public static Entry GetEntry(int postID)
		{
			return GetEntry(postID, true);
		}

		/// <summary>The entry of a folder; the post ID alone finds it.</summary>
		public static Entry GetEntry(int sectionID, int postID)
		{
			return GetEntry(postID, true);
		}

		/// <summary>
		/// The entry by its ID (kept for the request, and for a minute when useCache). An entry not
		/// yet approved is shown only to file gallery administrators; anonymous users are sent to
		/// sign in.
		/// </summary>
		public static Entry GetEntry(int postID, bool useCache)
		{
			CSContext context = CSContext.Current;
			User user = context.User;
			string key = string.Format("FileGalleryEntry-Site:{0}-PostID:{1}", context.SiteSettings.SettingsID, postID);

			Entry entry = context.Items[key] as Entry;
			if (entry == null && useCache)
				entry = CSCache.Get(key) as Entry;
			if (entry == null)
			{
				entry = FileGalleryDataProvider.Instance().GetEntry(postID, user.UserID);
				if (entry != null)
				{
					context.Items[key] = entry;
					if (useCache)
						CSCache.Insert(key, entry, CSCache.MinuteFactor, CacheItemPriority.BelowNormal);
				}
			}

			if (entry != null && !entry.IsApproved)
			{
				if (user.IsAnonymous)
					context.Context.Response.Redirect(Globals.GetSiteUrls().Login, true);
				else if (!user.IsFileAdministrator)
					throw new CSException(CSExceptionType.PostModerated);
			}
			return entry;
		}

		public static ThreadSet GetEntries(FileGalleryThreadQuery query)
		{
			return GetEntries(query, true);
		}

		/// <summary>The entries the query selects, kept five minutes per query and set of roles.</summary>
		public static ThreadSet GetEntries(FileGalleryThreadQuery query, bool cacheable)
		{
			CSContext context = CSContext.Current;
			string key = cacheable ? "FileGalleryEntryQuery-" + query.Key(context.SettingsID, ApplicationType.FileGallery) + context.RolesCacheKey : null;

			ThreadSet entries = cacheable ? CSCache.Get(key) as ThreadSet : null;
			if (entries == null)
			{
				entries = FileGalleryDataProvider.Instance().GetEntries(query);
				if (cacheable)
					CSCache.Insert(key, entries, CSCache.MinuteFactor * 5, CacheItemPriority.BelowNormal);
			}
			return entries;
		}

		/// <summary>A random approved entry of the folder (and category, when not -1); the same one for the whole request.</summary>
		public static Entry GetRandomEntry(int sectionID, int categoryID)
		{
			CSContext context = CSContext.Current;
			string key = "RandomFileGalleryEntry-Folder:" + sectionID + "-Category:" + categoryID;

			if (context.Items.Contains(key))
			{
				int postID = (int)context.Items[key];
				return postID == -1 ? null : GetEntry(sectionID, postID);
			}

			FileGalleryThreadQuery query = new FileGalleryThreadQuery();
			query.SectionID = sectionID;
			query.PageIndex = 0;
			query.PageSize = 999999;
			query.OnlyApproved = true;
			if (categoryID > 0)
				query.CategoryID = categoryID;

			List<Post> threads = GetEntries(query).Threads;
			Entry entry = null;
			if (threads != null && threads.Count > 0)
				entry = (Entry)threads[new Random().Next(0, threads.Count)];

			context.Items[key] = entry == null ? -1 : entry.PostID;
			return entry;
		}

		/// <summary>The entry's file with its data (from disk or the data store).</summary>
		public static PostAttachment GetEntryData(int postID)
		{
			Entry entry = GetEntry(postID);
			if (entry == null)
				return null;
			return FileGalleryConfiguration.GetConfig().AttachmentSettings.GetAttachment(entry);
		}

		public static List<PostCategory> GetEntryCategories(Entry entry)
		{
			return GetEntryCategories(entry, true);
		}

		/// <summary>The entry's tags, kept for the request, and for a minute when useCache.</summary>
		public static List<PostCategory> GetEntryCategories(Entry entry, bool useCache)
		{
			CSContext context = CSContext.Current;
			string key = "FileGalleryEntryCategories-Site:" + context.SiteSettings.SettingsID + "-PostID:" + entry.PostID;

			List<PostCategory> categories = context.Items[key] as List<PostCategory>;
			if (categories == null && useCache)
				categories = CSCache.Get(key) as List<PostCategory>;
			if (categories == null)
			{
				categories = FileGalleryDataProvider.Instance().GetEntryCategories(entry.PostID);
				context.Items[key] = categories;
				if (useCache)
					CSCache.Insert(key, categories, CSCache.MinuteFactor, CacheItemPriority.BelowNormal);
			}
			return categories;
		}

		/// <summary>Drops the cached entry, its tags and every cached entry query.</summary>
		public static void ClearEntryCache(int postID)
		{
			CSContext context = CSContext.Current;
			string entryKey = string.Format("FileGalleryEntry-Site:{0}-PostID:{1}", context.SiteSettings.SettingsID, postID);
			CSCache.Remove(entryKey);
			context.Items.Remove(entryKey);
			CSCache.Remove("FileGalleryEntryCategories-Site:" + context.SiteSettings.SettingsID + "-PostID:" + postID);
			CSCache.RemoveByPattern("FileGalleryEntryQuery\\-.*");
		}
	}
}
