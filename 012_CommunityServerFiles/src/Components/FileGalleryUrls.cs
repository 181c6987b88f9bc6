using System;
using System.Text;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Files.Components
{
	/// <summary>
	/// The file gallery's URLs, from the "files_*" entries of SiteUrls.config (the provider
	/// "FileGalleryUrlsProvider" in communityserver.config may replace the class). Feeds are served
	/// by FileGalleryRssHandler, which reads App, Tags, andTags and Downloads.
	/// </summary>
	public class FileGalleryUrls : ApplicationUrls
	{
		public static readonly string FileGalleryUrlsProviderName = "FileGalleryUrlsProvider";

		private static FileGalleryUrls _defaultInstance = null;

		static FileGalleryUrls()
		{
			Provider urlsProvider = (Provider)CSConfiguration.GetConfig().Providers[FileGalleryUrlsProviderName];
			_defaultInstance = urlsProvider != null ? CreateInstance(urlsProvider) as FileGalleryUrls : new FileGalleryUrls();
		}

		public static FileGalleryUrls Instance()
		{
			return _defaultInstance;
		}

		public virtual string Home { get { return FormatUrl("files_Home"); } }
		public virtual string ViewFolderGroup(int groupID) { return FormatUrl("files_ViewFolderGroup", groupID); }
		public virtual string ViewFolder(string applicationKey) { return FormatUrl("files_ViewFolder", applicationKey); }
		public virtual string ViewCategory(string applicationKey, int categoryID) { return FormatUrl("files_ViewCategory", applicationKey, categoryID); }
		public virtual string ViewEntry(string applicationKey, int postID) { return FormatUrl("files_ViewEntry", applicationKey, postID); }
		public virtual string DeleteEntry(string applicationKey, int postID) { return FormatUrl("files_DeleteEntry", applicationKey, postID); }
		public virtual string EntryAdmin(string applicationKey, int postID) { return FormatUrl("files_EntryAdmin", applicationKey, postID); }
		public virtual string TagsHome(string applicationKey) { return FormatUrl("files_TagsHome", applicationKey); }
		public virtual string AddEntry(string applicationKey) { return FormatUrl("files_AddEntry", applicationKey); }
		public virtual string UploadFile(int sectionID) { return FormatUrl("files_UploadFile", sectionID); }

		/// <summary>The page that hands out the entry's file (after the folder's disclaimer, if any).</summary>
		public virtual string Download(Entry entry)
		{
			return Download(entry.Section.ApplicationKey, entry.PostID);
		}

		public virtual string Download(string applicationKey, int postID) { return FormatUrl("files_Download", applicationKey, postID); }

		/// <summary>Tags are URL-encoded one by one and joined with "/".</summary>
		public virtual string TagsBrowser(string applicationKey, string[] tags)
		{
			return FormatUrl("files_TagsBrowser", applicationKey, JoinTags(tags));
		}

		public virtual string Rss(string applicationKey) { return FormatUrl("files_Rss", applicationKey); }

		/// <summary>The feed of the entries that have any of the tags.</summary>
		public virtual string Rss(string applicationKey, string[] tags)
		{
			return Rss(applicationKey, tags, false);
		}

		public virtual string Rss(string applicationKey, string[] tags, bool andTags)
		{
			return FormatUrl("files_TagsRss", applicationKey, JoinTags(tags), Convert.ToInt32(andTags));
		}

		private static string JoinTags(string[] tags)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string tag in tags)
			{
				if (sb.Length > 0)
					sb.Append("/");
				sb.Append(Globals.UrlEncodePathComponent(tag));
			}
			return sb.ToString();
		}
	}
}
