using System;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// A blog entry (post or article) or feedback on one (comment, trackback): a post of the Weblog
	/// application. Its kind (BlogPostType) and options (PostConfig) are the post's
	/// ApplicationPostType and PostConfiguration columns; its other options live in extended attributes.
	/// </summary>
	public class WeblogPost : Post, IFavorableContent, IViewableContent
	{
		private Weblog weblog;

		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Weblog; }
		}

		/// <summary>The blog of the post; loaded by SectionID when not set.</summary>
		public override Section Section
		{
			get
			{
				if (weblog == null && SectionID > 0)
					weblog = Weblogs.GetWeblog(SectionID);
				return weblog;
			}
			set { weblog = value as Weblog; }
		}

		public Weblog Weblog
		{
			get { return Section as Weblog; }
		}

		/// <summary>Whether the author is an owner of the post's blog.</summary>
		public bool IsOwner
		{
			get { return Weblog != null && Weblog.IsOwner(Username); }
		}

		public int AggViews { get; set; }

		/// <summary>The post's position within its thread (the post's sort order; 1 = the entry itself).</summary>
		public int IndexInThread
		{
			get { return SortOrder; }
			set { SortOrder = value; }
		}

		#region Kind and configuration

		/// <summary>A comment or trackback on a post.</summary>
		public bool IsFeedback
		{
			get { return (BlogPostType & (BlogPostType.Comment | BlogPostType.Trackback)) != 0; }
		}

		public BlogPostType BlogPostType
		{
			get { return (BlogPostType)ApplicationPostTypeValue; }
			set { ApplicationPostTypeValue = (int)value; }
		}

		/// <summary>The kind's name from the language resources (Weblog_BlogPostType_Comment, ...).</summary>
		public string BlogPostTypeName
		{
			get { return ResourceManager.GetString("Weblog_BlogPostType_" + BlogPostType.ToString()); }
		}

		public BlogPostConfig PostConfig
		{
			get { return (BlogPostConfig)PostConfigurationValue; }
			set { PostConfigurationValue = (int)value; }
		}

		private void SetConfig(BlogPostConfig flag, bool on)
		{
			PostConfig = on ? (PostConfig | flag) : (PostConfig & ~flag);
		}

		public bool IsAggregated
		{
			get { return (PostConfig & BlogPostConfig.IsAggregated) == BlogPostConfig.IsAggregated; }
			set { SetConfig(BlogPostConfig.IsAggregated, value); }
		}

		public bool IsCommunityAggregated
		{
			get { return (PostConfig & BlogPostConfig.IsCommunityAggregated) == BlogPostConfig.IsCommunityAggregated; }
			set { SetConfig(BlogPostConfig.IsCommunityAggregated, value); }
		}

		public bool SyndicateExcerpt
		{
			get { return (PostConfig & BlogPostConfig.SyndicateExcerpt) == BlogPostConfig.SyndicateExcerpt; }
			set { SetConfig(BlogPostConfig.SyndicateExcerpt, value); }
		}

		/// <summary>Live: approved and its publish date reached (posts may be dated ahead).</summary>
		public bool IsPostEnabled
		{
			get { return IsApproved && PostDate <= DateTime.Now; }
		}

		public SpamStatus SpamStatus
		{
			get
			{
				if ((PostStatus & PostStatus.Spam) == PostStatus.Spam)
					return SpamStatus.Spam;
				if ((PostStatus & PostStatus.LikelySpam) == PostStatus.LikelySpam)
					return SpamStatus.Suspect;
				if (PostStatus == PostStatus.Unknown)
					return SpamStatus.NotProcessed;
				return SpamStatus.Clean;
			}
		}

		#endregion

		#region Feedback options (extended attributes)

		public bool EnableRatings
		{
			get { return GetBool("EnableRatings", true); }
			set { SetExtendedAttribute("EnableRatings", value.ToString()); }
		}

		public bool EnableTrackBacks
		{
			get { return GetBool("EnableTrackBacks", true); }
			set { SetExtendedAttribute("EnableTrackBacks", value.ToString()); }
		}

		public bool EnableCrossPosting
		{
			get { return GetBool("EnableCrossPosting", false); }
			set { SetExtendedAttribute("EnableCrossPosting", value.ToString()); }
		}

		public bool EnableXmlRpcPings
		{
			get { return GetBool("EnableXmlRpcPings", true); }
			set { SetExtendedAttribute("EnableXmlRpcPings", value.ToString()); }
		}

		/// <summary>Set once the post has gone live (pings and notifications are sent only that once).</summary>
		public bool EverTracked
		{
			get { return GetBool("EverTracked", false); }
			set { SetExtendedAttribute("EverTracked", value.ToString()); }
		}

		public bool EnableExternalNotificatons
		{
			get { return GetBool("EnableExternalNotificatons", false); }
			set { SetExtendedAttribute("EnableExternalNotificatons", value.ToString()); }
		}

		public bool EnableAllOwnerNotification
		{
			get { return GetBool("EnableAllOwnerNotification", false); }
			set { SetExtendedAttribute("EnableAllOwnerNotification", value.ToString()); }
		}

		public FeedbackNotificationType FeedbackNotificationType
		{
			get { return (FeedbackNotificationType)GetInt("FeedbackNotificationType", (int)FeedbackNotificationType.None); }
			set { SetExtendedAttribute("FeedbackNotificationType", ((int)value).ToString()); }
		}

		public CommentModerationType ModerationType
		{
			get { return (CommentModerationType)GetInt("ModerationType", (int)CommentModerationType.None); }
			set { SetExtendedAttribute("ModerationType", ((int)value).ToString()); }
		}

		#endregion

		#region Excerpt, title url, external (aggregated) posts

		public string Excerpt
		{
			get { return GetString("Excerpt", null); }
			set { SetExtendedAttribute("Excerpt", value); }
		}

		public bool HasExcerpt
		{
			get { return !Globals.IsNullorEmpty(Excerpt); }
		}

		/// <summary>Show an excerpt of ExcerptSize characters instead of the full text.</summary>
		public bool DisplayExcerpt
		{
			get { return GetBool("DisplayExcerpt", false); }
			set { SetExtendedAttribute("DisplayExcerpt", value.ToString()); }
		}

		public int ExcerptSize
		{
			get { return GetInt("ExcerptSize", 250); }
			set { SetExtendedAttribute("ExcerptSize", value.ToString()); }
		}

		/// <summary>The url the title links to (a trackback's source, an aggregated post's original).</summary>
		public string TitleUrl
		{
			get { return GetString("TitleUrl", null); }
			set { SetExtendedAttribute("TitleUrl", value); }
		}

		public bool HasTitleUrl
		{
			get { return !Globals.IsNullorEmpty(TitleUrl); }
		}

		/// <summary>A post copied in from another site's feed (roller blogs).</summary>
		public bool IsExternal
		{
			get { return GetBool("IsExternal", false); }
			set { SetExtendedAttribute("IsExternal", value.ToString()); }
		}

		/// <summary>The name of the blog that sent a trackback.</summary>
		public string TrackBackName
		{
			get { return GetString("trackbackName", null); }
			set { SetExtendedAttribute("trackbackName", value); }
		}

		public bool HasName
		{
			get { return !Globals.IsNullorEmpty(Name); }
		}

		#endregion

		#region Author

		/// <summary>The name an anonymous commenter typed (or a feed's title for aggregated posts).</summary>
		public string SubmittedUserName
		{
			get { return GetString("SubmittedUserName", null); }
			set { SetExtendedAttribute("SubmittedUserName", value); }
		}

		public bool HasSubmittedUserName
		{
			get { return !Globals.IsNullorEmpty(SubmittedUserName); }
		}

		/// <summary>The signed-in author's display name, else the name typed, else the stored username.</summary>
		public string DisplayName
		{
			get
			{
				if (User != null && !User.IsAnonymous)
					return User.DisplayName;
				if (!Globals.IsNullorEmpty(SubmittedUserName))
					return SubmittedUserName;
				return Username;
			}
		}

		/// <summary>The commenter's web site: the title url of feedback, else the author's profile web address.</summary>
		public string AuthorUrl
		{
			get
			{
				if (HasTitleUrl)
					return TitleUrl;
				if (User != null && !User.IsAnonymous && User.Profile != null)
					return User.Profile.WebAddress;
				return null;
			}
		}

		public string Bio
		{
			get { return (User != null && User.Profile != null) ? User.Profile.Bio : null; }
		}

		#endregion

		public string ViewPostURL
		{
			get
			{
				if (PostLevel > 1 && ParentID != PostID)
					return BlogUrls.Instance().Post(WeblogPosts.GetPost(ParentID, false, true, true), Weblog, this);
				return BlogUrls.Instance().Post(this, Weblog);
			}
		}

		public bool GetIsTracked(int userID)
		{
			return ThreadTracking.IsTracked(ThreadID, userID);
		}

		public bool IsFavorite(User user)
		{
			if (user == null || user.IsAnonymous)
				return false;
			return Favorites.GetFavorite(FavoriteType.Post, user.UserID, PostID) != null;
		}

		string IFavorableContent.FavoriteType
		{
			get { return "WeblogPost"; }
		}

		void IFavorableContent.AddToFavorites(User user)
		{
			Favorite favorite = new Favorite();
			favorite.ApplicationType = ApplicationType.Weblog;
			favorite.FavoriteType = FavoriteType.Post;
			favorite.ItemID = PostID;
			favorite.SettingsID = user.SettingsID;
			favorite.UserID = user.UserID;
			Favorites.AddFavorite(favorite);
		}

		void IFavorableContent.RemoveFromFavorites(User user)
		{
			Favorites.DeleteFavorite(FavoriteType.Post, user.UserID, PostID);
		}
	}
}
