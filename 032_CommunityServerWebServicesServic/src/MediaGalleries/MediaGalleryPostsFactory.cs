/*
 * Converts media gallery posts between the site's post objects and the serialized shapes returned
 * by the web service, and turns a serialized query into a thread query. On reads, GetPosts parses
 * the query options, passes them through QueryToThreadQuery, fetches a ThreadSet and maps each
 * post through GetPost, which builds on GetBasePost and GetPostInfo. On writes,
 * PopulateMediaGalleryPostFromPost copies the non-null incoming fields onto an existing post
 * through PopulateBasePostFromPost. Service URLs, gallery lookups and the current user all come
 * from CSContext.Current, so a live request context is needed.
 */
using System;
using System.Collections.Generic;
using CommunityServer.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.MediaGalleries;
using CommunityServer.WebServices.Services.Membership;
using Valbeto.Common.Components;

namespace CommunityServer.WebServices.Services.MediaGalleries
{
	public class MediaGalleryPostsFactory
	{
		/// <summary>
		/// The private constructor stops instances from being created; every member is static.
		/// </summary>
		private MediaGalleryPostsFactory() { }

		public static PostInfoSerialized GetPostInfo ( MediaGalleryPost csPost )
		{
			return GetPostInfo ( csPost, new PostInfoSerialized () );
		}

		public static PostInfoSerialized GetPostInfo ( MediaGalleryPost csPost, PostInfoSerialized info )
		{
			return GetPostInfo ( csPost.PostID, info );
		}

		/// <summary>
		/// The endpoint here uses the post-only URL form; GetPost replaces it with the
		/// gallery-and-post form once the post has been saved.
		/// </summary>
		public static PostInfoSerialized GetPostInfo ( int postId, PostInfoSerialized info )
		{
			ServiceUrls serviceUrls = new ServiceUrls ( CSContext.Current.FullSiteUrl );
			info.Id = postId;
			info.Endpoint = Globals.FullPath ( serviceUrls.MediaGalleryPostUrl ( postId ) );
			return info;
		}

		#region Queries

		/// <summary>
		/// Gallery IDs come from three sources: group IDs, gallery IDs and application keys. They
		/// are merged into one list without duplicates, and each source only adds galleries the
		/// current user can see through GetMediaGalleries.
		/// </summary>
		public static MediaGalleryThreadQuery QueryToThreadQuery ( MediaGalleryPostQuerySerialized query )
		{
			MediaGalleryThreadQuery threadQuery = new MediaGalleryThreadQuery ();

			// Sort order
			threadQuery.SortBy = query.MediaGalleryPostSortBy;
			// Descending is the default and is replaced later only when the query carries its own
			// SortOrder.
			threadQuery.SortOrder = SortOrder.Descending;

			//this applies since there's no clean way to pare the post support down to an app-specific type
			threadQuery.IncludeCategories = true;

			// One ID sets PostID and several set MultiplePostIDs; an empty array sets neither, so
			// no post filter is applied.
			if ( query.Ids != null )
			{
				if ( query.Ids.Length == 1 )
				{
					threadQuery.PostID = query.Ids [ 0 ];
				}

				if ( query.Ids.Length > 1 )
				{
					threadQuery.MultiplePostIDs = query.Ids;
				}
			}

			List<int> filterBySectionList = new List<int> ();

			if ( query.HasSingleGroupId () )
			{
				threadQuery.GroupID = query.GroupIds [ 0 ];
			}

			if ( query.HasGroupIds () )
			{
				List<int> groupIds = new List<int> ( query.GroupIds );

				// For example, with GroupIds {5} and visible galleries 10 and 11 in group 5 and
				// gallery 12 in group 6, the list becomes [10, 11].
				foreach ( Section section in CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries ( CSContext.Current.User.UserID, true, false, false ).Items )
				{
					if ( groupIds.Contains ( section.GroupID ) && !filterBySectionList.Contains ( section.SectionID ) )
					{
						filterBySectionList.Add ( section.SectionID );
					}
				}
			}

			if ( query.HasMediaGalleryIds () )
			{
				List<int> sectionIds = new List<int> ( query.MediaGalleryIds );

				foreach ( Section section in CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries ( CSContext.Current.User.UserID, true, false, false ).Items )
				{
					if ( sectionIds.Contains ( section.SectionID ) && !filterBySectionList.Contains ( section.SectionID ) )
					{
						filterBySectionList.Add ( section.SectionID );
					}
				}
			}

			if ( query.HasKeys () )
			{
				List<string> keys = new List<string> ( query.Keys );

				foreach ( Section section in CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGalleries ( CSContext.Current.User.UserID, true, false, false ).Items )
				{
					if ( keys.Contains ( section.ApplicationKey ) && !filterBySectionList.Contains ( section.SectionID ) )
					{
						filterBySectionList.Add ( section.SectionID );
					}
				}
			}

			// A single gallery is sent as SectionID and several as FilterBySectionList; when the
			// list is empty, neither is set and no gallery filter is applied.
			if ( filterBySectionList.Count > 0 )
			{
				if ( filterBySectionList.Count == 1 )
				{
					threadQuery.SectionID = filterBySectionList [ 0 ];
				}
				else
				{
					threadQuery.FilterBySectionList = filterBySectionList;
				}
			}

			if ( query.Keywords != null && query.Keywords.Length > 0 )
			{
				threadQuery.Tags = query.Keywords;
			}

			// DateTime.MinValue marks the date filter as not supplied.
			if ( query.DateFilter != DateTime.MinValue )
			{
				threadQuery.DateFilter = query.DateFilter;
			}

			if ( query.SortOrder != null )
			{
				threadQuery.SortOrder = query.SortOrder.Value;
			}

			threadQuery.PageSize = query.PageSize;
			threadQuery.PageIndex = query.PageIndex;

			return threadQuery;
		}

		#endregion

		public static MediaGalleryCommentAuthorInfoSerialized GetCommentAuthorInfo ( MediaGalleryPost csPost )
		{
			MediaGalleryCommentAuthorInfoSerialized authorInfo = ( MediaGalleryCommentAuthorInfoSerialized ) Common.PostsFactory.GetAuthorInfo( csPost, new MediaGalleryCommentAuthorInfoSerialized () );
			authorInfo.SubmittedUsername = csPost.SubmittedUserName;
			authorInfo.DisplayName = csPost.DisplayName;
			authorInfo.Url = csPost.TitleUrl;
			// Comment author info built here always reports IsOwner as false, after the shared
			// author fields are overwritten with the post's own submitted name, display name and
			// title URL.
			authorInfo.IsOwner = false;

			return authorInfo;
		}

		#region Reads
		public static MediaGalleryPostSerialized GetPost ( Int32 id )
		{
			return GetPost ( MediaGalleryPosts.GetMediaGalleryPost ( id ) );
		}

		public static MediaGalleryPostListSerialized GetPosts ( List<String> queryOptions )
		{
			MediaGalleryPostQuerySerialized query = new MediaGalleryPostQuerySerialized ( queryOptions );

			MediaGalleryThreadQuery threadQuery = QueryToThreadQuery ( query );

			// TotalCount comes from the ThreadSet's total record count, not from the number of
			// items on this page, so clients can page through the results.
			ThreadSet threadSet = MediaGalleryPosts.GetMediaGalleryPosts ( threadQuery, true );

			MediaGalleryPostListSerialized posts = new MediaGalleryPostListSerialized ();

			posts.TotalCount = threadSet.TotalRecords;
			posts.PageIndex = threadQuery.PageIndex;
			posts.PageSize = threadQuery.PageSize;

			List<MediaGalleryPostSerialized> items = new List<MediaGalleryPostSerialized> ();
			foreach ( MediaGalleryPost item in threadSet.Threads )
			{
				items.Add ( GetPost ( item ) );
			}
			posts.Items = items.ToArray ();

			return posts;
		}
		#endregion

		#region Helper functions

		public static MediaGalleryPost PopulateMediaGalleryPostFromPost ( MediaGalleryPost csPost, MediaGalleryPostSerialized post )
		{
			// Populate the base
			csPost = PopulateBasePostFromPost ( csPost, post );

			// An incoming gallery ID is applied only when the existing SectionID is zero or
			// greater and gallery info was sent.
			if ( csPost.SectionID >= 0 && post.MediaGalleryInfo != null )
				csPost.SectionID = post.MediaGalleryInfo.Id;

			if ( post.AuthorInfo != null )
				csPost = (MediaGalleryPost) Common.PostsFactory.PopulatePostFromAuthorInfo ( csPost, post.AuthorInfo );

			// When IsPublished is null, the post's current approval state is kept.
			if ( post.IsPublished != null )
				csPost.IsApproved = post.IsPublished.Value;

			return csPost;
		}

		public static MediaGalleryPostSerialized GetPost ( MediaGalleryPost csMediaGalleryPost )
		{
			return GetPost ( csMediaGalleryPost, new MediaGalleryPostSerialized (), false );
		}

		public static MediaGalleryPostSerialized GetPost ( MediaGalleryPost csMediaGalleryPost, MediaGalleryPostSerialized post, Boolean asComment )
		{
			ServiceUrls serviceUrls = new ServiceUrls ( CSContext.Current.FullSiteUrl );

			// The Endpoint set by GetBasePost is replaced below only for saved posts (PostID above
			// zero). The ratings and comments endpoints are built even when PostID is zero.
			post = GetBasePost ( csMediaGalleryPost, post );

			//only populate the endpoint if post has been saved
			if ( csMediaGalleryPost.PostID > 0 ) post.Endpoint = serviceUrls.MediaGalleryPostUrl ( csMediaGalleryPost.SectionID, csMediaGalleryPost.PostID );

			post.MediaGalleryInfo = MediaGalleriesFactory.GetMediaGalleryInfo ( ( MediaGallery ) csMediaGalleryPost.Section, new MediaGalleryInfoSerialized () );

			post.Ratings = new EndpointSerialized ( serviceUrls.MediaGalleryPostRatingUrl ( csMediaGalleryPost.SectionID, csMediaGalleryPost.PostID ) );
			post.Comments = new EndpointSerialized ( serviceUrls.MediaGalleryCommentsUrl ( csMediaGalleryPost.SectionID, csMediaGalleryPost.PostID ) );

			post.AuthorInfo = UsersFactory.GetUserInfo ( csMediaGalleryPost.User );
			post.IsPublished = csMediaGalleryPost.IsApproved;

			return post;
		}

		/// <summary>
		/// Null or unset incoming fields leave the matching post fields unchanged, so a caller can
		/// send only the fields it wants to change.
		/// </summary>
		private static MediaGalleryPost PopulateBasePostFromPost ( MediaGalleryPost csPost, MediaGalleryPostSerialized basePost )
		{
			//Don't try to populate section if it wasn't passed in. 
			if ( csPost.SectionID >= 0 && basePost.MediaGalleryInfo != null )
				csPost.SectionID = basePost.MediaGalleryInfo.Id;

			if ( basePost.Body != null ) csPost.Body = basePost.Body;
			if ( basePost.Title != null ) csPost.Subject = basePost.Title;
			// The ID is copied only when it is positive, so a zero ID keeps whatever ID the post
			// already has.
			if ( basePost.Id > 0 ) csPost.PostID = basePost.Id;

			// UserTime is always reset. Without an explicit Date, PostDate becomes the current
			// user time converted to server time.
			csPost.UserTime = UserTime.CurrentUserTime;
			if ( basePost.Date != null )
			{
				csPost.PostDate = basePost.Date.Value;
			}
			else
			{
				csPost.PostDate = UserTime.ConvertToServerTime ( csPost.UserTime );
			}

			if ( basePost.Keywords != null ) csPost.Categories = basePost.Keywords;

			if ( basePost.AuthorInfo != null ) csPost = (MediaGalleryPost)Common.PostsFactory.PopulatePostFromAuthorInfo ( csPost, basePost.AuthorInfo );

			//Allow change of attachment via webservice calls.
			if ( basePost.AttachmentInfo != null ) csPost.AttachmentFilename = basePost.AttachmentInfo.FileName;

			return csPost;
		}

		private static MediaGalleryPostSerialized GetBasePost ( MediaGalleryPost csPost, MediaGalleryPostSerialized post )
		{
			// The cast holds because GetPostInfo fills and returns the same object it was given.
			post = ( MediaGalleryPostSerialized ) GetPostInfo ( csPost, post );
			post.Body = csPost.Body;
			post.RenderedBody = csPost.RenderedBody ( PostTarget.WebService );
			post.Url = csPost.Uri.ToString ();
			// The subject is HTML-decoded for the serialized title, while the body is returned
			// both raw and rendered for the web-service target.
			post.Title = Globals.HtmlDecode ( csPost.Subject );
			post.Date = csPost.PostDate;
			post.Keywords = csPost.Categories;
			// AttachmentInfo stays null when the post has no attachment, and its endpoint is made
			// into a full URL from the attachment's URL.
			if ( csPost.HasAttachment )
			{
				post.AttachmentInfo = new AttachmentInfoSerialized ();
				post.AttachmentInfo.FileName = csPost.AttachmentFilename;
				post.AttachmentInfo.Endpoint = WebHelper.FullPath ( csPost.Attachment.Url );
			}

			return post;
		}
		#endregion
	}
}
