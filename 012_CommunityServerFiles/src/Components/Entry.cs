using System;
using System.Collections;
using CommunityServer.Components;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// A file of the file gallery: a post with an attachment that is its own thread (ratings,
	/// views, comments below it). Per-entry settings fall back to the folder's.
	/// </summary>
	public class Entry : Post, IThread
	{
		#region IThread

		int IThread.ThreadID
		{
			get { return base.ThreadID; }
			set { base.ThreadID = value; }
		}

		int IThread.TotalRatings
		{
			get { return base.TotalRatings; }
			set { base.TotalRatings = value; }
		}

		int IThread.RatingSum
		{
			get { return base.RatingSum; }
			set { base.RatingSum = value; }
		}

		double IThread.RatingAverage
		{
			get { return RatingAverage; }
		}

		IList IThread.Ratings
		{
			get { return Ratings.GetRatings(RatingType.Thread, ThreadID); }
		}

		#endregion

		private Folder _folder;

		public override Section Section
		{
			get
			{
				if (_folder == null)
					_folder = Folders.GetFolder(SectionID);
				return _folder;
			}
			set { _folder = value as Folder; }
		}

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.FileGallery; }
		}

		public FileGalleryPostType FileGalleryPostType
		{
			get { return FileGalleryPostType.File; }
		}

		/// <summary>Size of the file in bytes.</summary>
		public int FileSize
		{
			get
			{
				string tmp = GetExtendedAttribute("FileSize");
				return string.IsNullOrEmpty(tmp) ? 0 : int.Parse(tmp);
			}
			set { SetExtendedAttribute("FileSize", value.ToString()); }
		}

		public bool EnableComments
		{
			get { return GetFolderDefault("EnableComments", f => f.EnableComments); }
			set { SetExtendedAttribute("EnableComments", value.ToString()); }
		}

		public bool EnableRatings
		{
			get { return GetFolderDefault("EnableRatings", f => f.EnableRatings); }
			set { SetExtendedAttribute("EnableRatings", value.ToString()); }
		}

		public bool EnableCommentNotification
		{
			get { return GetFolderDefault("EnableCommentNotification", f => f.EnableCommentNotification); }
			set { SetExtendedAttribute("EnableCommentNotification", value.ToString()); }
		}

		public bool EnableEntryNotification
		{
			get { return GetFolderDefault("EnableEntryNotification", f => f.EnableEntryNotification); }
			set { SetExtendedAttribute("EnableEntryNotification", value.ToString()); }
		}

		/// <summary>The entry's own setting when it has one, else its folder's.</summary>
		private bool GetFolderDefault(string name, Func<Folder, bool> folderSetting)
		{
			string value = GetExtendedAttribute(name);
			if (!string.IsNullOrEmpty(value))
				return bool.Parse(value);
			return folderSetting((Folder)Section);
		}

		public ThreadStatus Status { get; set; }
		public int AuthorID { get; set; }
		public bool IsSticky { get; set; }
		public DateTime StickyDate { get; set; } = DateTime.Now.AddYears(-25);
		public string MostRecentPostAuthor { get; set; } = "";
		public int MostRecentPostAuthorID { get; set; }
		public int MostRecentPostID { get; set; }

		/// <summary>Locked, and sticky for more than two years ahead.</summary>
		public bool IsAnnouncement
		{
			get { return StickyDate > DateTime.Now.AddYears(2) && IsLocked; }
		}

		/// <summary>Within the configured days of its thread date, with more replies or views than the configured levels.</summary>
		public bool IsPopular
		{
			get
			{
				FileGalleryConfiguration config = FileGalleryConfiguration.GetConfig();
				return ThreadDate < DateTime.Now.AddDays(config.PopularPostLevelDays)
					&& (Replies > config.PopularPostLevelPosts || Views > config.PopularPostLevelViews);
			}
		}

		private int downloads;
		public int Downloads
		{
			get { return downloads; }
			set { downloads = value; }
		}

		/// <summary>The name shown for the author: the user's display name, else the stored user name.</summary>
		public string DisplayName
		{
			get
			{
				if (User != null && !User.IsAnonymous)
					return User.DisplayName;
				return Username;
			}
		}
	}
}
