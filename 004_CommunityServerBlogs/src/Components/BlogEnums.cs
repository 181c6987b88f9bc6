using System;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// The kind of a blog post, stored in the post's ApplicationPostType column. Queries combine
	/// values (Post | Article, Comment | Trackback | PersonalComment), so each kind is one bit; the
	/// other names callers use stand for the same kinds.
	/// </summary>
	[Flags]
	public enum BlogPostType
	{
		Post = 1,
		Article = 2,
		Comment = 4,
		Trackback = 8,
		PersonalComment = 16,
		Photo = 32,
		Normal = Post,
		BlogPost = Post,
		WeblogPost = Post,
		BlogItem = Post,
		Blog = Post | Article,
		TrackBack = Trackback,
		PingBack = Trackback,
		UserEntered = Comment,
		GroupBlogPostComment = Comment
	}

	/// <summary>Options of a post (PostConfiguration column); combined as flags.</summary>
	[Flags]
	public enum BlogPostConfig
	{
		Empty = 0,
		IsAggregated = 1,
		IsCommunityAggregated = 2,
		SyndicateExcerpt = 4,
		IsGroupBlogPost = 8,
		IsApproved = 16,
		Aggregate = IsAggregated,
		Community = IsCommunityAggregated
	}

	/// <summary>The outcome of adding or updating a blog post.</summary>
	public enum BlogPostResults
	{
		OK = 0,
		DuplicateName = 1,
		DuplicateBody = 2,
		Spam = 3,
		UnknownError = 99,
		Success = OK,
		DuplicatePostName = DuplicateName,
		DuplicationName = DuplicateName,
		DuplicatePostBody = DuplicateBody,
		Failed = UnknownError,
		Unknown = UnknownError,
		UnKnownError = UnknownError
	}

	public enum BlogThreadSortBy
	{
		DatePosted = 0,
		ID = 1,
		PublishedDate = 2
	}

	/// <summary>Which slice of a blog a thread query lists.</summary>
	public enum BlogThreadType
	{
		Recent = 0,
		Day = 1,
		Month = 2,
		Year = 3,
		Category = 4,
		Tags = 5,
		Post = 6
	}

	/// <summary>Which blogs an aggregate (mirror) list shows.</summary>
	public enum BlogMirrorDisplayType
	{
		Full = 0,
		AllBlogs = 1,
		BlogsOnly = 2,
		MirrorBlogsOnly = 3
	}

	/// <summary>The result of the last update of a roller blog feed.</summary>
	public enum FeedState
	{
		UpdateSuccessful = 0,
		FeedCached = 1,
		FeedNotFound = 2,
		InvalidFormat = 3,
		UnknownError = 4
	}
}
