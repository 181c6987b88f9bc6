using System.Collections.ObjectModel;
using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// WikiQueryStringProperties
	/// </summary>
	public static class WikiQueryStringProperties
	{
		/// <summary>
		/// The name of the ApplicationKey querystring parameter.
		/// </summary>
		public const string ApplicationKey = "WikiApp";

		/// <summary>
		/// The name of the WikiID querystring parameter.
		/// </summary>
		public const string WikiID = "WikiID";

		/// <summary>
		/// The name of the PageID querystring parameter.
		/// </summary>
		public const string PageID = "PageID";

		/// <summary>
		/// The name of the PageKey querystring parameter.
		/// </summary>
		public const string PageKey = "PageKey";

		/// <summary>
		/// The name of the PageRevision querystring parameter.
		/// </summary>
		public const string PageRevision = "Revision";
	}

	/// <summary>
	/// Defines the supported operation for data stores.
	/// </summary>
	public interface IWikiDataProvider
	{
		/// <summary>
		/// Gets the wiki.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		Wiki GetWiki(int id);

        /// <summary>
        /// Gets the wiki, including disabled one
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        Wiki GetWikiIncludeDisabled(int id);

		/// <summary>
		/// Gets a wiki by applicationKey
		/// </summary>
		/// <param name="applicationKey"></param>
		/// <returns></returns>
		Wiki GetWiki(string applicationKey);

		/// <summary>
		/// Gets a wiki by hub ID
		/// </summary>
		/// <param name="hubId">The id.</param>
		/// <returns></returns>
		Wiki GetWikiByHub(int hubId);

		/// <summary>
		/// Gets a paged set of wikis.
		/// </summary>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<Wiki> GetWikis(int pageIndex, int pageSize);

		/// <summary>
		/// Gets a paged set of wikis.
		/// </summary>
		/// <param name="isEnabled"></param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<Wiki> GetWikis(bool isEnabled, int pageIndex, int pageSize);
		
		/// <summary>
		/// Adds a wiki.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <returns></returns>
		int AddWiki(Wiki wiki);

		/// <summary>
		/// Updates a wiki.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		void UpdateWiki(Wiki wiki);

		/// <summary>
		/// Deletes a wiki.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		void DeleteWiki(Wiki wiki);

		/// <summary>
		/// Returns a page hierarchy
		/// </summary>
		/// <param name="pageHeirarchy"></param>
		void PopulatePageHierarchy(PageHierarchy pageHeirarchy);

		/// <summary>
		/// Gets the page, including Revision-Pages.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		Page GetPage(int id);

		/// <summary>
		/// Gets the page.
		/// </summary>
		/// <param name="pageKey">The page key.</param>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="searchRevisions">bool to search revisions also</param>
		/// <returns></returns>
		Page GetPage(int wikiId, string pageKey, bool searchRevisions);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<Page> GetPages(int wikiId, int pageIndex, int pageSize);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="isPublished">if set to <c>true</c> [is published].</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize);

		/// <summary>
		/// Gets a list of pages
		/// </summary>
		/// <param name="isIndexed">if set to <c>true</c> [is indexed].</param>
		/// <returns></returns>
		PagedSet<Page> GetPages(bool isIndexed);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="isPublished">if set to <c>true</c> [is published].</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <param name="isNew"> if set to only get pages that have never been published </param>
		/// <returns></returns>
		PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize, bool isNew);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="isPublished">if set to <c>true</c> [is published].</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <param name="userId">The user id.</param>
		/// <returns></returns>
		PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize, int userId);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="isPublished">if set to <c>true</c> [is published].</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="isNew"> if set to only get pages that have never been published </param>
		/// <returns></returns>
		PagedSet<Page> GetPages(int wikiId, bool isPublished, int pageIndex, int pageSize, int userId, bool isNew);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="filterTags">filter tags</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<Page> GetPages(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize);

		/// <summary>
		/// Gets a paged set of pages.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="filterTags">filter tags</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<Page> GetPages(int wikiId, string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize);

		/// <summary>
		/// Adds a page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns></returns>
		int AddPage(Page page);

		/// <summary>
		/// Updates a page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="saveRevision">if true will save page revision information</param>
		void UpdatePage(Page page, bool saveRevision);

		/// <summary>
		/// Updates the indexed status of a set of pages.
		/// </summary>
		/// <param name="pageIds">The page ids.</param>
		/// <param name="isIndexed">if set to <c>true</c> [is indexed].</param>
		void UpdatePagesIndexedStatus(Collection<int> pageIds, bool isIndexed);

		/// <summary>
		/// Deletes a page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <param name="deleteChildPages">bool flag for if child pages should ALSO be deleted</param>
		void DeletePage(Page page, bool deleteChildPages);

		/// <summary>
		/// Gets a page revision.
		/// </summary>
		/// <param name="pageId">The page id.</param>
		/// <param name="revisionNumber">The revision number.</param>
		/// <returns></returns>
		PageRevision GetPageRevision(int pageId, int revisionNumber);

		/// <summary>
		/// Gets a paged set of page revisions.
		/// </summary>
		/// <param name="pageId">The page id.</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <returns></returns>
		PagedSet<PageRevision> GetPageRevisions(int pageId, int pageIndex, int pageSize);

		/// <summary>
		/// Gets the page comment.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		PageComment GetPageComment(int id);

		/// <summary>
		/// Get a paged set of Page Comments.
		/// </summary>
		/// <param name="pageId">The page id.</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <param name="sortBy">The PageCommentSortBy.</param>
		/// <param name="sortOrder">The sort order.</param>
		/// <returns></returns>
		PagedSet<PageComment> GetPageComments(int pageId, int pageIndex, int pageSize, PageCommentSortBy sortBy, SortOrder sortOrder);

		/// <summary>
		/// Gets a paged set of page comments for a wiki.
		/// </summary>
		/// <param name="wikiId">The wiki id.</param>
		/// <param name="pageIndex">The index of the current page.</param>
		/// <param name="pageSize">The number of records per page.</param>
		/// <param name="sortBy">The PageCommentSortBy.</param>
		/// <param name="sortOrder">The sort order.</param>
		/// <returns></returns>
		PagedSet<PageComment> GetPageCommentsByWiki(int wikiId, int pageIndex, int pageSize, PageCommentSortBy sortBy, SortOrder sortOrder);

		/// <summary>
		/// Adds a page comment.
		/// </summary>
		/// <param name="pageComment">The new page comment.</param>
		/// <returns></returns>
		int AddPageComment(PageComment pageComment);

		/// <summary>
		/// Updates a page comment.
		/// </summary>
		/// <param name="pageComment">The page comment.</param>
		void UpdatePageComment(PageComment pageComment);

		/// <summary>
		/// Deletes the page comment.
		/// </summary>
		/// <param name="pageComment">The page comment.</param>
		void DeletePageComment(PageComment pageComment);

		/// <summary>
		/// Reports whether the user has already rated this page.
		/// </summary>
		bool HasRated(Page page, User user);

		/// <summary>
		/// Records a rating and returns the updated rating count and sum through the out
		/// parameters.
		/// </summary>
		void Rate(Page page, User user, int rating, out int ratingCount, out int ratingSum);

		/// <summary>
		/// Reports whether the user has already rated this comment.
		/// </summary>
		bool HasRated(PageComment comment, User user);

		/// <summary>
		/// Records a comment rating and returns the updated count and sum.
		/// </summary>
		void Rate(PageComment comment, User user, int rating, out int ratingCount, out int ratingSum);

		/// <summary>
		/// Follow operations link a user to a page, and the follower list reads those links back.
		/// </summary>
		void FollowPage(Page page, User user);
		void UnfollowPage(Page page, User user);
		List<User> GetPageFollowers(Page page);
		bool DoesUserFollowPage(Page page, User user);

		/// <summary>
		/// Gets the tags for pages
		/// </summary>
		/// <returns></returns>
		Collection<Tag> GetTags();

		/// <summary>
		/// Gets the tags for pages
		/// </summary>
		/// <returns></returns>
		Collection<Tag> GetTags(string[] filterTags);

		/// <summary>
		/// Gets the tags for pages for a wiki.
		/// </summary>
		/// <returns></returns>
		Collection<Tag> GetTags(int wikiId);

		/// <summary>
		/// Gets the tags for pages for a wiki.
		/// </summary>
		/// <returns></returns>
		Collection<Tag> GetTags(int wikiId, string[] filterTags);

		/// <summary>
		/// Gets the permissions for a wiki
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns></returns>
		Collection<WikiPermission> GetWikiPermissions(int id);

		/// <summary>
		/// Add an entry for specific permissions on a wiki for a role.
		/// </summary>
		/// <param name="permission">The wiki permission.</param>
		void AddWikiPermission(WikiPermission permission);

		/// <summary>
		/// Updates the permissions of a wiki for a role.
		/// </summary>
		/// <param name="permission">The wiki permission.</param>
		void UpdateWikiPermission(WikiPermission permission);

		/// <summary>
		/// Deletes the permissions of a wiki for a role.
		/// </summary>
		/// <param name="permission">The wiki permission.</param>
		void DeleteWikiPermission(WikiPermission permission);

		/// <summary>
		/// Saves the page view list.
		/// </summary>
		/// <param name="views">The views.</param>
		void SavePageViewList(Dictionary<int, int> views);
	}

	/// <summary>
	/// Page query types
	/// </summary>
	public enum PageQueryType
	{
		/// <summary>
		/// All
		/// </summary>
		All,

		/// <summary>
		/// New
		/// </summary>
		New,

		/// <summary>
		/// Updated
		/// </summary>
		Updated,

		/// <summary>
		/// Selects pages by tag.
		/// </summary>
		AllByTags,
	}

	/// <summary>
	/// PageCommentSortBy
	/// </summary>
	public enum PageCommentSortBy
	{
	   /// <summary>
		/// Sorted by date published
		/// </summary>
		PublishedDate,

		/// <summary>
		/// Sorted most recently
		/// </summary>
		MostRecent,

		/// <summary>
		/// Sorted by the highest Average Rating 
		/// </summary>
		RatingAverage,

		// the name the control panel (030) uses
		DateCreated = PublishedDate
	};
}
