using System.Collections;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Valbeto.CommunityServer.MetadataExtractor;

namespace CommunityServer.Galleries.Components
{
	/// <summary>
	/// Base for the photo galleries' data store; the concrete class comes from the provider named
	/// "GalleryDataProvider" in the site configuration (the SQL data providers, 008).
	/// </summary>
	public abstract class GalleryDataProvider
	{
		public static readonly string GalleryDataProviderName = "GalleryDataProvider";

		private static GalleryDataProvider _defaultInstance = null;

		/// <summary>
		/// Null when no "GalleryDataProvider" is configured or it is not a GalleryDataProvider.
		/// </summary>
		public static GalleryDataProvider Instance()
		{
			if (_defaultInstance == null)
			{
				Provider dp = (Provider)CSConfiguration.GetConfig().Providers[GalleryDataProviderName];
				if (dp != null)
					_defaultInstance = DataProviders.CreateInstance(dp) as GalleryDataProvider;
			}
			return _defaultInstance;
		}

		#region Galleries

		/// <summary>The site's galleries by their (lower case) application key.</summary>
		public abstract Dictionary<string, Section> GetGalleries(bool mergePermissions);

		#endregion

		#region Pictures and comments

		public abstract void CreatePicture(GalleryPost post);
		public abstract void UpdatePicture(GalleryPost post, int userID);
		public abstract void DeletePicture(int sectionID, int threadID);
		public abstract GalleryPost GetPicture(int postID, int userID, bool includeCategories);
		public abstract ThreadSet GetPictures(GalleryThreadQuery query);
		public abstract PostSet GetPosts(GalleryThreadQuery query);
		public abstract PostSet GetThreadsTrackedByUser(int sectionID, int userID);
		/// <summary>The next at most setsize gallery posts that the search barrel (006) has not indexed yet.</summary>
		public abstract PostSet SearchReindexPosts(int setsize, int settingsID);
		public abstract void CreateComment(GalleryPost post);
		public abstract void ApprovePost(int postID, int userID);
		public abstract void DeletePost(int postID, int userID);

		#endregion

		#region Categories and metadata

		public abstract List<PostCategory> GetPictureCategories(int postID);
		public abstract void UpdatePictureCategories(int sectionID, int postID, string[] categories);
		public abstract Metadata GetPictureMetadata(int postID);
		public abstract void UpdatePictureMetadata(int postID, Metadata metadata);

		#endregion

		#region Role quotas

		/// <summary>The GalleryRoleQuota of each role that has one.</summary>
		public abstract ArrayList GetRoleQuotas();
		public abstract void CreateUpdateDeleteGalleryRoleQuota(GalleryRoleQuota quota, DataProviderAction action);

		#endregion

		/// <summary>Every picture of the gallery by PostID (for rebuilding its thumbnails).</summary>
		public abstract Hashtable GetAllPictures(int sectionID);

		/// <summary>The GalleryPermission of each role stored for a gallery (-1: the galleries' defaults).</summary>
		public abstract ArrayList GetGalleryPermissions(int sectionID);
	}
}
