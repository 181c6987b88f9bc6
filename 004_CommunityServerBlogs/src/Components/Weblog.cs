using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// A blog: a section of the Weblog application. Besides the section columns it carries the
	/// most recent post/article and its counts (WeblogDataProvider.PopulateWeblogData); its options
	/// live in the section's extended attributes. Access follows WeblogPermission.
	/// </summary>
	public class Weblog : Section, IFavorableContent, IViewableContent, IContentContainer
	{
		public Weblog()
		{
			ApplicationType = ApplicationType.Weblog;
		}

		public override PermissionBase DefaultRolePermission
		{
			get { return new WeblogPermission(); }
		}

		public override AccessCheckDelegate AccessCheck
		{
			get { return new AccessCheckDelegate(WeblogPermission.AccessCheck); }
		}

		public override ValidatePermissionsDelegate ValidatePermissions
		{
			get { return new ValidatePermissionsDelegate(WeblogPermission.Validate); }
		}

		#region Most recent post / article and counts (from the data provider)

		public int MostRecentArticleID { get; set; }
		public DateTime MostRecentArticleDate { get; set; }
		public string MostRecentArticleAuthor { get; set; }
		public int MostRecentArticleAuthorID { get; set; }
		public string MostRecentArticleName { get; set; }
		public string MostRecentArticleSubject { get; set; }
		public string MostRecentPostName { get; set; }
		public int PostCount { get; set; }
		public int ArticleCount { get; set; }
		public int TrackbackCount { get; set; }
		public int CommentCount { get; set; }

		#endregion

		#region Rules

		/// <summary>
		/// New comments are taken when the blog allows comments and the post is not locked (a post's
		/// comments are switched off by locking it).
		/// </summary>
		public bool EnableNewComments(WeblogPost post, User user)
		{
			return EnableCommentsOverride && post != null && !post.IsLocked;
		}

		/// <summary>
		/// Whether feedback by this user on the post waits for moderation: by the post's comment
		/// moderation setting (anonymous users only, or everyone).
		/// </summary>
		public bool IsPostModerated(WeblogPost post, User user)
		{
			CommentModerationType type = post != null ? post.ModerationType : ModerationTypeDefault;
			switch (type)
			{
				case CommentModerationType.All:
					return true;
				case CommentModerationType.Anonymous:
					return user == null || user.IsAnonymous;
				default:
					return false;
			}
		}

		/// <summary>Trackbacks/pingbacks to a post are taken when the blog and the post allow them.</summary>
		public bool ValidateTrackBacks(WeblogPost post)
		{
			return EnableTrackbacksOverride && post != null && post.EnableTrackBacks;
		}

		/// <summary>Ratings of a post are taken when the blog and the post allow them.</summary>
		public bool ValidateRatings(WeblogPost post)
		{
			return EnableRatingsOverride && post != null && post.EnableRatings;
		}

		/// <summary>Anonymous users may comment when the site allows anonymous posting and the post takes comments.</summary>
		public bool isAnonymousCommentsEnabled(WeblogPost post)
		{
			return CSContext.Current.SiteSettings.EnableAnonymousUserPosting && EnableNewComments(post, null);
		}

		public bool IsFavorite(User user)
		{
			if (user == null || user.IsAnonymous)
				return false;
			return Favorites.GetFavorite(FavoriteType.Section, user.UserID, SectionID) != null;
		}

		string IFavorableContent.FavoriteType
		{
			get { return "Weblog"; }
		}

		void IFavorableContent.AddToFavorites(User user)
		{
			Favorite favorite = new Favorite();
			favorite.ApplicationType = ApplicationType.Weblog;
			favorite.FavoriteType = FavoriteType.Section;
			favorite.ItemID = SectionID;
			favorite.SettingsID = user.SettingsID;
			favorite.UserID = user.UserID;
			Favorites.AddFavorite(favorite);
		}

		void IFavorableContent.RemoveFromFavorites(User user)
		{
			Favorites.DeleteFavorite(FavoriteType.Section, user.UserID, SectionID);
		}

		#endregion

		#region Options (extended attributes)

		/// <summary>Blog-wide switches: comments, trackbacks, ratings and comment feeds.</summary>
		public bool EnableCommentsOverride
		{
			get { return GetBool("EnableCommentsOverride", true); }
			set { SetExtendedAttribute("EnableCommentsOverride", value.ToString()); }
		}

		public bool EnableTrackbacksOverride
		{
			get { return GetBool("EnableTrackbacksOverride", true); }
			set { SetExtendedAttribute("EnableTrackbacksOverride", value.ToString()); }
		}

		public bool EnableRatingsOverride
		{
			get { return GetBool("EnableRatingsOverride", true); }
			set { SetExtendedAttribute("EnableRatingsOverride", value.ToString()); }
		}

		public bool EnableRssCommentFeedsOverride
		{
			get { return GetBool("EnableRssCommentFeedsOverride", true); }
			set { SetExtendedAttribute("EnableRssCommentFeedsOverride", value.ToString()); }
		}

		/// <summary>Defaults given to new posts.</summary>
		public bool EnableCommentsDefault
		{
			get { return GetBool("EnableCommentsDefault", true); }
			set { SetExtendedAttribute("EnableCommentsDefault", value.ToString()); }
		}

		public bool EnableTrackbacksDefault
		{
			get { return GetBool("EnableTrackbacksDefault", true); }
			set { SetExtendedAttribute("EnableTrackbacksDefault", value.ToString()); }
		}

		public bool EnableRatingsDefault
		{
			get { return GetBool("EnableRatingsDefault", true); }
			set { SetExtendedAttribute("EnableRatingsDefault", value.ToString()); }
		}

		public bool EnableCrossPostingDefault
		{
			get { return GetBool("EnableCrossPostingDefault", false); }
			set { SetExtendedAttribute("EnableCrossPostingDefault", value.ToString()); }
		}

		public BlogPostConfig DefaultPostConfig
		{
			get { return (BlogPostConfig)GetInt("DefaultPostConfig", (int)(BlogPostConfig.IsAggregated | BlogPostConfig.IsCommunityAggregated)); }
			set { SetExtendedAttribute("DefaultPostConfig", ((int)value).ToString()); }
		}

		public CommentModerationType ModerationTypeDefault
		{
			get { return (CommentModerationType)GetInt("ModerationTypeDefault", (int)CommentModerationType.None); }
			set { SetExtendedAttribute("ModerationTypeDefault", ((int)value).ToString()); }
		}

		public FeedbackNotificationType FeedbackNotificationType
		{
			get { return (FeedbackNotificationType)GetInt("FeedbackNotificationType", (int)FeedbackNotificationType.None); }
			set { SetExtendedAttribute("FeedbackNotificationType", ((int)value).ToString()); }
		}

		public bool EnableAllOwnerNotification
		{
			get { return GetBool("EnableAllOwnerNotification", false); }
			set { SetExtendedAttribute("EnableAllOwnerNotification", value.ToString()); }
		}

		/// <summary>Moderated feedback mail: sent once the waiting feedback passes the threshold.</summary>
		public int ModeratedFeedbackNotificationThreshold
		{
			get { return GetInt("ModeratedFeedbackNotificationThreshold", 5); }
			set { SetExtendedAttribute("ModeratedFeedbackNotificationThreshold", value.ToString()); }
		}

		public bool ModeratedFeedbackNotificationSent
		{
			get { return GetBool("ModeratedFeedbackNotificationSent", false); }
			set { SetExtendedAttribute("ModeratedFeedbackNotificationSent", value.ToString()); }
		}

		/// <summary>New posts without a name get one made from their title.</summary>
		public bool AutoNamePosts
		{
			get { return GetBool("AutoNamePosts", true); }
			set { SetExtendedAttribute("AutoNamePosts", value.ToString()); }
		}

		public bool EnablePings
		{
			get { return GetBool("EnablePings", true); }
			set { SetExtendedAttribute("EnablePings", value.ToString()); }
		}

		/// <summary>Ping service urls, one per line; null when the blog keeps none (the site's defaults apply).</summary>
		public string[] PingUrls
		{
			get
			{
				string urls = GetString("PingUrls", null);
				return Globals.IsNullorEmpty(urls) ? null : urls.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
			}
			set { SetExtendedAttribute("PingUrls", value == null ? null : string.Join("\n", value)); }
		}

		/// <summary>Remote blogs that posts are cross-posted to (kept serialized with the section).</summary>
		public RemoteMetaBlogSettings[] CrossPostingSettings
		{
			get { return RemoteMetaBlogSettings.Deserialize(GetString("CrossPostingSettings", null)); }
			set { SetExtendedAttribute("CrossPostingSettings", RemoteMetaBlogSettings.Serialize(value)); }
		}

		public bool EnableRss
		{
			get { return GetBool("EnableRss", true); }
			set { SetExtendedAttribute("EnableRss", value.ToString()); }
		}

		public bool EnableAtom
		{
			get { return GetBool("EnableAtom", true); }
			set { SetExtendedAttribute("EnableAtom", value.ToString()); }
		}

		public bool EnableTagsRss
		{
			get { return GetBool("EnableTagsRss", true); }
			set { SetExtendedAttribute("EnableTagsRss", value.ToString()); }
		}

		public bool EnableAggBugs
		{
			get { return GetBool("EnableAggBugs", false); }
			set { SetExtendedAttribute("EnableAggBugs", value.ToString()); }
		}

		public bool SyndicateExternalLinks
		{
			get { return GetBool("SyndicateExternalLinks", false); }
			set { SetExtendedAttribute("SyndicateExternalLinks", value.ToString()); }
		}

		/// <summary>A feed url (e.g. a feed service) that public feed requests are sent to instead.</summary>
		public string ExternalFeedUrl
		{
			get { return GetString("ExternalFeedUrl", null); }
			set { SetExtendedAttribute("ExternalFeedUrl", value); }
		}

		public string FeedBurnerUserName
		{
			get { return GetString("FeedBurnerUserName", null); }
			set { SetExtendedAttribute("FeedBurnerUserName", value); }
		}

		public bool IsFeedBurnerStatsEnabled
		{
			get { return GetBool("IsFeedBurnerStatsEnabled", false) && !Globals.IsNullorEmpty(FeedBurnerUserName); }
			set { SetExtendedAttribute("IsFeedBurnerStatsEnabled", value.ToString()); }
		}

		public bool EnableAbout
		{
			get { return GetBool("EnableAbout", true); }
			set { SetExtendedAttribute("EnableAbout", value.ToString()); }
		}

		public bool ShowContact
		{
			get { return GetBool("ShowContact", true); }
			set { SetExtendedAttribute("ShowContact", value.ToString()); }
		}

		// the options by the names the web services (032) use

		public bool EnableContact
		{
			get { return ShowContact; }
			set { ShowContact = value; }
		}

		public bool EnableFeedBurnerStatistics
		{
			get { return IsFeedBurnerStatsEnabled; }
			set { IsFeedBurnerStatsEnabled = value; }
		}

		public bool ExcludeOwnerFromFeedBurnerStatistics
		{
			get { return GetBool("ExcludeOwnerFromFeedBurnerStatistics", false); }
			set { SetExtendedAttribute("ExcludeOwnerFromFeedBurnerStatistics", value.ToString()); }
		}

		public string AboutTitle
		{
			get { return GetString("AboutTitle", null); }
			set { SetExtendedAttribute("AboutTitle", value); }
		}

		public string AboutDescription
		{
			get { return GetString("AboutDescription", null); }
			set { SetExtendedAttribute("AboutDescription", value); }
		}

		public string RssLanguage
		{
			get { return GetString("RssLanguage", null); }
			set { SetExtendedAttribute("RssLanguage", value); }
		}

		/// <summary>Days after a post's publication that it takes comments (0: no limit).</summary>
		public int CommentExpirationDays
		{
			get { return GetInt("CommentExpirationDays", 0); }
			set { SetExtendedAttribute("CommentExpirationDays", value.ToString()); }
		}

		public bool EnableCommentAPIOverride
		{
			get { return GetBool("EnableCommentAPIOverride", true); }
			set { SetExtendedAttribute("EnableCommentAPIOverride", value.ToString()); }
		}

		/// <summary>The bits of DefaultPostConfig a new post starts with.</summary>
		public bool EnablePostAggregationDefault
		{
			get { return (DefaultPostConfig & BlogPostConfig.IsAggregated) != 0; }
			set { SetDefaultPostConfig(BlogPostConfig.IsAggregated, value); }
		}

		public bool EnableCommunityParticipationDefault
		{
			get { return (DefaultPostConfig & BlogPostConfig.IsCommunityAggregated) != 0; }
			set { SetDefaultPostConfig(BlogPostConfig.IsCommunityAggregated, value); }
		}

		public bool SyndicateExcerptDefault
		{
			get { return (DefaultPostConfig & BlogPostConfig.SyndicateExcerpt) != 0; }
			set { SetDefaultPostConfig(BlogPostConfig.SyndicateExcerpt, value); }
		}

		private void SetDefaultPostConfig(BlogPostConfig bit, bool on)
		{
			DefaultPostConfig = on ? DefaultPostConfig | bit : DefaultPostConfig & ~bit;
		}

		/// <summary>KB of the blog's files in its file storage.</summary>
		public long DiskUsage
		{
			get { return WeblogFiles.GetTotalFileSize(ApplicationKey); }
		}

		/// <summary>The blog's contact address (contact form mails go here).</summary>
		public string Email
		{
			get { return GetString("Email", null); }
			set { SetExtendedAttribute("Email", value); }
		}

		public string News
		{
			get { return GetString("News", null); }
			set { SetExtendedAttribute("News", value); }
		}

		public string Theme
		{
			get { return GetString("Theme", WeblogConfiguration.Instance().DefaultTheme); }
			set { SetExtendedAttribute("Theme", value); }
		}

		/// <summary>The blog's own CSS, served by CustomCSSHandler.</summary>
		public string CSSOverride
		{
			get { return GetString("CSSOverride", string.Empty); }
			set { SetExtendedAttribute("CSSOverride", value); }
		}

		public string RawAdditionalHeader
		{
			get { return GetString("RawAdditionalHeader", null); }
			set { SetExtendedAttribute("RawAdditionalHeader", value); }
		}

		public string MetaTagDescription
		{
			get { return GetString("MetaTagDescription", null); }
			set { SetExtendedAttribute("MetaTagDescription", value); }
		}

		public string MetaTagKeywords
		{
			get { return GetString("MetaTagKeywords", null); }
			set { SetExtendedAttribute("MetaTagKeywords", value); }
		}

		/// <summary>Referrer urls matching this filter are not recorded.</summary>
		public string ReferralFilter
		{
			get { return GetString("ReferralFilter", null); }
			set { SetExtendedAttribute("ReferralFilter", value); }
		}

		#endregion
	}
}
