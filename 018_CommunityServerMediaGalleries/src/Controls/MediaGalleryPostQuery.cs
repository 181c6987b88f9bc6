/*
 * A page control that holds optional overrides for a media gallery post query in ViewState and
 * copies them onto a query object on request. Each property getter returns a fallback when nothing
 * was stored, such as -1, false, DateTime.MinValue or a default enum member. ApplyQueryOverrides,
 * however, tests for the ViewState key itself, so only properties that were actually set reach the
 * query, and the rest keep whatever the caller already put there. Tags and FilterByPostIDs also
 * keep parsed arrays alongside their string forms for that copy step.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;

namespace CommunityServer.MediaGalleries.Controls
{
	public class MediaGalleryPostQuery : CommunityServer.Controls.SectionQuery
	{
		/// <summary>
		/// Reads as -1 when unset, the same fallback used by ParentID, PostID, UserID and both spam
		/// score bounds.
		/// </summary>
		public int	CategoryID
		{
			get
			{
				object oCategoryID = ViewState["CategoryID"];
				return (oCategoryID == null) ? -1 : (int)oCategoryID;
			}
			set { ViewState["CategoryID"] = value; }
		}

		public DateTime DateFilter
		{
			get
			{
				object oDateFilter = ViewState["DateFilter"];
				return (oDateFilter == null) ? DateTime.MinValue : (DateTime)oDateFilter;
			}
			set { ViewState["DateFilter"] = value; }
		}

		public bool LogicallyOrTags
		{
			get
			{
				object oLogicallyOrTags = ViewState["LogicallyOrTags"];
				return (oLogicallyOrTags == null) ? false : (bool)oLogicallyOrTags;
			}
			set { ViewState["LogicallyOrTags"] = value; }
		}

		public int MaximumSpamScore
		{
			get
			{
				object oMaximumSpamScore = ViewState["MaximumSpamScore"];
				return (oMaximumSpamScore == null) ? -1 : (int)oMaximumSpamScore;
			}
			set { ViewState["MaximumSpamScore"] = value; }
		}

		public int MinimumSpamScore
		{
			get
			{
				object oMinimumSpamScore = ViewState["MinimumSpamScore"];
				return (oMinimumSpamScore == null) ? -1 : (int)oMinimumSpamScore;
			}
			set { ViewState["MinimumSpamScore"] = value; }
		}

		/// <summary>
		/// Split form of Tags that ApplyQueryOverrides passes to the query; it is filled only by
		/// the setter.
		/// </summary>
		string[] _tags;
		public string Tags
		{
			get
			{
				return (ViewState["Tags"] ?? string.Empty) as string;
			}
			set
			{
				ViewState["Tags"] = value;
				if (!String.IsNullOrEmpty(value))
				{
					// Splits on commas without trimming, so "cats, dogs" gives "cats" and " dogs".
					_tags = value.Split(',');
				}
				else
				{
					_tags = new string[0];
				}
			}
		}

		/// <summary>
		/// Parsed ids from FilterByPostIDs, filled by the setter and handed to the query's
		/// MultiplePostIDs.
		/// </summary>
		int[] _filterByPostIDs;
		public string FilterByPostIDs
		{
			get { return (ViewState["FilterByPostIDs"] ?? string.Empty) as string; }
			set
			{
				ViewState["FilterByPostIDs"] = value;
				if (!string.IsNullOrEmpty(value))
				{
					var list = new List<int>();

					// Each entry goes through int.Parse, so "12,15" becomes {12, 15}, while a
					// non-numeric entry or a trailing comma makes the setter throw a
					// FormatException.
					foreach (var postId in value.Split(','))
						list.Add(int.Parse(postId));

					_filterByPostIDs = list.ToArray();
				}
				else
				{
					_filterByPostIDs = new int[0];
				}
			}
		}

		public int		ParentID {
			get {
				object oParentID = ViewState["ParentID"];
				return (oParentID == null) ? -1 : (int)oParentID;
			}
			set { ViewState["ParentID"] = value; }
		}

		public int	PostID {
			get {
				object oPostID = ViewState["PostID"];
				return (oPostID == null) ? -1 : (int)oPostID;
			}
			set { ViewState["PostID"] = value; }
		}

		public PostMediaType PostMedia
		{
			get {
				// Falls back to the enum's zero value when unset.
				return (PostMediaType)(ViewState["PostMedia"] ?? default(PostMediaType));
			}
			set {	ViewState["PostMedia"] = value; }
		}

		public string PostName {
			get { return (ViewState["PostName"] ?? string.Empty) as string; }
			set { ViewState["PostName"] = value; }
		}

		public PostStatus PostStatus
		{
			// Reads as the value -1 cast to PostStatus when unset.
			get { return (PostStatus)(ViewState["PostStatus"] ?? (PostStatus)(-1)); }
			set	{ ViewState["PostStatus"] = value; }
		}

		public bool	UncategorizedOnly {
			get {
				object oUncategorizedOnly = ViewState["UncategorizedOnly"];
				return (oUncategorizedOnly == null) ? false : (bool)oUncategorizedOnly;
			}
			set { ViewState["UncategorizedOnly"] = value; }
		}

		public bool IncludeCategories {
			get {
				object oIncludeCategories = ViewState["IncludeCategories"];
				return (oIncludeCategories == null) ? false : (bool)oIncludeCategories;
			}
			set { ViewState["IncludeCategories"] = value; }
		}

		public int UserID {
			get {
				object oUserID = ViewState["UserID"];
				return (oUserID == null) ? -1 : (int)oUserID;
			}
			set { ViewState["UserID"] = value; }
		}

		public MediaGalleryPostSortBy SortBy
		{
			get 
			{
				object oSortBy = ViewState["SortBy"];
                // The enum getters here each fall back to a fixed member: Subject for sorting,
                // Recent for the list type, File for the post type and Default for the query type.
                return (oSortBy == null) ? (MediaGalleryPostSortBy.Subject) : (MediaGalleryPostSortBy)oSortBy;
			}
			set
			{
				ViewState["SortBy"] = value;
			}
		}

		public MediaGalleryPostListType ThreadType 
		{
			get	
			{
				object oThreadType = ViewState["ThreadType"];
				return (oThreadType == null) ? (MediaGalleryPostListType.Recent) : (MediaGalleryPostListType) oThreadType;
			}
			set { ViewState["ThreadType"] = value; }
		}

		public MediaGalleryPostType ApplicationPostType 
		{
			get
			{
				object oApplicationPostType = ViewState["ApplicationPostType"];
				return (oApplicationPostType == null) ? (MediaGalleryPostType.File) : (MediaGalleryPostType) oApplicationPostType;
			}
			set { ViewState["ApplicationPostType"] = value; }
		}

		public MediaGalleryPostQueryType QueryType 
		{
			get
			{
				object oQueryType = ViewState["QueryType"];
				return (oQueryType == null) ? MediaGalleryPostQueryType.Default : (MediaGalleryPostQueryType) oQueryType;
			}
			set { ViewState["QueryType"] = value; }
		}

		/// <summary>
		/// Copies overrides onto the query in three passes: ThreadQuery-level filters, then the
		/// media-gallery-only sort, list type and post type when the query is a
		/// MediaGalleryThreadQuery, then whatever the base SectionQuery applies. A query of neither
		/// type only gets the base step.
		/// </summary>
		public override void ApplyQueryOverrides(object query)
		{
			if (query is ThreadQuery)
			{
				ThreadQuery threadQuery = (ThreadQuery) query;
				// Each line checks presence, not value: explicitly setting CategoryID to -1 still
				// overwrites the query's category with -1.
				if (ViewState["CategoryID"] != null) { threadQuery.CategoryID = CategoryID; }
				if (ViewState["DateFilter"] != null) { threadQuery.DateFilter = DateFilter; }
				if (ViewState["LogicallyOrTags"] != null) { threadQuery.LogicallyOrTags = LogicallyOrTags; }
				if (ViewState["MaximumSpamScore"] != null) { threadQuery.MaximumSpamScore = MaximumSpamScore; }
				if (ViewState["MinimumSpamScore"] != null) { threadQuery.MinimumSpamScore = MinimumSpamScore; }
				// Passes the parsed arrays rather than the stored strings.
				if (ViewState["FilterByPostIDs"] != null) { threadQuery.MultiplePostIDs = _filterByPostIDs; }
				if (ViewState["ParentID"] != null) { threadQuery.ParentID = ParentID; }
				if (ViewState["PostID"] != null) { threadQuery.PostID = PostID; }
                if (ViewState["PostMedia"] != null) { threadQuery.PostMedia = PostMedia; }
				if (ViewState["PostName"] != null) { threadQuery.PostName = PostName; }
				if (ViewState["PostStatus"] != null) { threadQuery.PostStatus = PostStatus; }
				if (ViewState["Tags"] != null) { threadQuery.Tags = _tags; }
				if (ViewState["UncategorizedOnly"] != null) { threadQuery.UncategorizedOnly = UncategorizedOnly; }
				if (ViewState["UserID"] != null) { threadQuery.UserID = UserID; }
				if (ViewState["IncludeCategories"] != null) { threadQuery.IncludeCategories = IncludeCategories; }
			}
			MediaGalleryThreadQuery mediaGalleryQuery = query as MediaGalleryThreadQuery;
			if (mediaGalleryQuery != null)
			{
                if (ViewState["SortBy"] != null) { mediaGalleryQuery.SortBy = SortBy; }
                if (ViewState["ThreadType"] != null) { mediaGalleryQuery.ThreadType = ThreadType; }
				if (ViewState["ApplicationPostType"] != null) { mediaGalleryQuery.ApplicationPostType = ApplicationPostType; }
			}
			base.ApplyQueryOverrides(query);
		}
	}
}
