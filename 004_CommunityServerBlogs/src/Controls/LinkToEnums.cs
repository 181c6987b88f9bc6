namespace CommunityServer.Blogs.Controls
{
	/// <summary>What a blog data control (WeblogData) links its text to.</summary>
	public enum WeblogLinkTo
	{
		Nothing,
		HomePage,
		About,
		Archive,
		ContactForm,
		EmailSubscriptions,
		LinkList,
		TagsHome,
		Rss,
		RssComments,
		Atom,
		PingBackServiceUrl,
		MostRecentPost,
		MostRecentPostAuthor,
		MostRecentArticle,
		MostRecentArticleAuthor,
		PostEditor,
		PostControlPanel,
		CommentsEditor
	}

	/// <summary>What a blog post data control (WeblogPostData) links its text to.</summary>
	public enum WeblogPostLinkTo
	{
		Nothing,
		Post,
		PostComments,
		CommentsPage,
		RssComments,
		TrackbackPingUrl,
		ReferralToPost,
		PostEditor,
		AuthorUrl,
		Email
	}

	/// <summary>What a feedback (comment/trackback) data control links its text to.</summary>
	public enum WeblogPostFeedbackLinkTo
	{
		Nothing,
		Feedback,
		User
	}

	/// <summary>What an archive entry links to.</summary>
	public enum ArchiveDataItemLinkTo
	{
		Nothing,
		MonthPage
	}

	/// <summary>What a blog group data control links its text to.</summary>
	public enum GroupLinkTo
	{
		Nothing,
		GroupHome,
		RollerGroupHome,
		GroupList,
		GroupBloggers,
		GroupRss,
		GroupRssBlogsOnly,
		GroupRssMirrorBlogsOnly,
		GroupOpml
	}

	/// <summary>What a blog category/tag data control links its text to.</summary>
	public enum PostCategoryLinkTo
	{
		Nothing,
		CategoryPage,
		Rss,
		TagsBrowser,
		SiteTagsBrowser
	}
}

namespace CommunityServer.Blogs.Controls
{
	/// <summary>What a content fragment links its title to (GroupDataContentFragment's "fragmentTitleLink").</summary>
	public enum TitleLinkTo
	{
		Nothing,
		WeblogHome
	}
}
