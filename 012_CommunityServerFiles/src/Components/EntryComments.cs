using System;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>The comments below the file gallery's entries.</summary>
	public static class EntryComments
	{
		/// <summary>The entry's comments, oldest first; unapproved ones only when asked for.</summary>
		public static List<Post> GetComments(int entryID, bool includeUnapproved)
		{
			return FileGalleryDataProvider.Instance().GetEntryComments(entryID, includeUnapproved).Posts;
		}

		/// <summary>
		/// Saves a comment below the entry, in the entry's folder and thread, after the modules'
		/// formatting; modules (e-mail notices) run after the save.
		/// </summary>
		public static EntryComment CreateComment(int entryID, EntryComment comment)
		{
			Entry entry = Entries.GetEntry(entryID);

			comment.SectionID = entry.SectionID;
			comment.ThreadID = entry.ThreadID;
			comment.ParentID = entry.PostID;
			comment.PostDate = DateTime.Now;
			comment.FormattedBody = comment.Body;

			CSEvents.PrePost(comment, ObjectState.Create, ApplicationType.FileGallery);
			CSEvents.BeforePost(comment, ObjectState.Create, ApplicationType.FileGallery);

			FileGalleryDataProvider.Instance().CreateComment(comment);
			Entries.ClearEntryCache(entryID);

			CSEvents.AfterPost(comment, ObjectState.Create, ApplicationType.FileGallery);
			return comment;
		}

		/// <summary>Deletes the comment and drops the cached entry it was on.</summary>
		public static void DeleteComment(int postID, int entryID)
		{
			FileGalleryDataProvider.Instance().DeletePost(postID, CSContext.Current.User.UserID);
			Entries.ClearEntryCache(entryID);
		}
	}
}
