using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Components
{
	public static class Moderate
	{
		/// <summary>
		/// Gets the groups of the MediaGallery application.
		/// </summary>
		/// <returns>Groups</returns>
		public static List<Group> GetGroups()
		{
			// Asks the provider for MediaGallery groups only; the returned dictionary is keyed by
			// group ID, and only its values are used here.
			Dictionary<int, Group> groupList = CommonDataProvider.Instance().GetGroups(ApplicationType.MediaGallery, true);
			List<Group> returnList = new List<Group>();

			foreach (Group group in groupList.Values)
			{
				// HideSections is cleared on every group so a moderation view lists each group's
				// sections rather than hiding them.
				group.HideSections = false;
				returnList.Add(group);
			}
			return returnList;
		}


		/// <summary>
		/// Approves a post
		/// </summary>
		/// <param name="postID">The PostID</param>
		public static void ApprovePost(int postID)
		{
			// The current user's ID is passed along so the provider knows who approved the post.
			MediaGalleryDataProvider.Instance().ApprovePost(postID, CSContext.Current.User.UserID);
		}

		/// <summary>
		/// Deletes a post
		/// </summary>
		/// <param name="postID">the PostID</param>
		public static void DeletePost(int postID)
		{
			// The current user's ID is passed along so the provider knows who deleted the post.
			MediaGalleryDataProvider.Instance().DeletePost(postID, CSContext.Current.User.UserID);
		}

		/// <summary>
		/// Gets the MediaGalleries that the user has permission to moderate.
		/// </summary>
		/// <returns>MediaGalleries</returns>
		public static List<Section> GetMediaGalleriesToModerate()
		{
			return GetMediaGalleriesToModerate(CSContext.Current.User.UserID);
		}

		/// <summary>
		/// Gets the MediaGalleries that the user has permission to moderate.
		/// </summary>
		/// <returns>MediaGalleries</returns>
		public static List<Section> GetMediaGalleriesToModerate(int userID)
		{
			// The list is cached in the per-request Items collection under a key that includes the
			// user ID. Repeated calls within one request, such as one per group, reach the
			// provider only once per user.
			CSContext cxt = CSContext.Current;
			string key = "MediaGalleriesToModerate-" + userID;
			List<Section> MediaGalleryList = cxt.Items[key] as List<Section>;
			// A null result from the provider is not cached, so the next call in the same request
			// asks the provider again.
			if (MediaGalleryList == null)
			{
				MediaGalleryList = MediaGalleryDataProvider.Instance().GetMediaGalleriesToModerate(userID);
				cxt.Context.Items[key] = MediaGalleryList;
			}
			return MediaGalleryList;
		}


		/// <summary>
		/// Gets the posts to moderate for a specific MediaGallery
		/// </summary>
		/// <param name="sectionID">the sectionID of the MediaGallery</param>
		/// <param name="pageIndex">the page number to retrieve</param>
		/// <param name="pageSize">the page size</param>
		/// <param name="sortBy">the field to sort by</param>
		/// <param name="sortOrder">the order to sort by</param>
		/// <returns>PostSet</returns>
		public static PostSet GetPosts(int sectionID, int pageIndex, int pageSize, int sortBy, int sortOrder)
		{
			// The current user's ID is passed so the provider can limit the page to posts this
			// user may moderate.
			return MediaGalleryDataProvider.Instance().GetMediaGalleryPostsToModerate(sectionID, pageIndex, pageSize, sortBy, sortOrder, CSContext.Current.User.UserID, true);
		}

		/// <summary>
		/// Get's the mediagalleries the user has permission to moderate for a specific group.
		/// </summary>
		/// <param name="groupID">The GroupID</param>
		/// <returns>MediaGalleries</returns>
		public static List<Section> GetMediaGalleriesByGroupID(int groupID)
		{
			List<Section> mediaGalleryList = GetMediaGalleriesToModerate();

			List<Section> returnList = new List<Section>();

			// Each section is cast to MediaGallery. Only galleries in the given group that still
			// have posts waiting are kept, so a group with nothing pending yields an empty list.
			foreach (MediaGallery mediaGallery in mediaGalleryList)
				if (mediaGallery.GroupID == groupID && mediaGallery.PostsToModerate > 0)
					returnList.Add(mediaGallery);

			return returnList;
		}
	}
}
