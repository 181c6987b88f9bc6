using System;
using System.Text;
using CommunityServer.Configuration;
using CommunityServer.Components;
using Valbeto.Common.Components;

namespace CommunityServer.Discussions.Components
{
	/// <summary>
	/// ApplicationUrls for the Forums.
	/// </summary>
	public class ForumUrls : CommunityServer.Components.ApplicationUrls
	{
		public ForumUrls()
		{ }

		/// <summary>
		/// The default instance is built once per application domain, before any member is used.
		/// </summary>
		static ForumUrls()
		{
			CreateDefaultCommonProvider();
		}

		public static readonly string ForumUrlsProviderName = "ForumUrlsProvider";

		static ForumUrls _defaultInstance = null;

		/// <summary>
		/// Returns the default ForumUrls object
		/// </summary>
		public static ForumUrls Instance()
		{
			return _defaultInstance;
		}

		/// <summary>
		/// Creates and Caches an instance of a "ForumUrls" Common Provider
		/// </summary>
		/// <param name="dataProvider">Provider to create</param>
		/// <returns>A "ForumUrls" provider with all queries bound</returns>
		public static ForumUrls Instance(Provider dataProvider)
		{
			// Instances are cached under the provider name, so each provider is invoked only once
			// until the cache drops it.
			ForumUrls lookupUrls = CSCache.Get(dataProvider.Name) as ForumUrls;
			if (lookupUrls == null)
			{
				lookupUrls = DataProviders.Invoke( dataProvider ) as ForumUrls;
				CSCache.Max( dataProvider.Name, lookupUrls );
			}
			return lookupUrls;
		}

		private static void CreateDefaultCommonProvider()
		{
			// Without a configured provider the plain base ForumUrls is used.
			Provider provider = (Provider)CSConfiguration.GetConfig().Providers[ForumUrlsProviderName];
			if (provider != null)
				_defaultInstance = CreateInstance( provider ) as ForumUrls;
			else
				_defaultInstance = new ForumUrls();
		}

		/// <summary>
		/// Gets the "Forum" for the given Forum Section ID
		/// </summary>
		public virtual string Forum(int forumID)
		{
			// Negative IDs yield an empty string rather than a lookup.
			if(forumID < 0)
				return string.Empty;

			// The first lookup passes extra flags; the plain lookup is the fallback, and a null
			// from both throws on s.ForumType.
			CommunityServer.Components.Section s = Forums.GetForum(forumID, true, true);
			if(s == null)
				s = Forums.GetForum(forumID);

			switch(s.ForumType)
			{
				case (ForumType.Link):
					// Link forums point to their external address instead of a board page.
					return s.NavigateUrl;
				case (ForumType.Faq):
					return FormatUrl("valbetoFaq", forumID);
				case (ForumType.KnowledgeBase):
					return FormatUrl("valbetoKb", forumID);
				default:
					return FormatUrl("forum", forumID, Globals.UrlEncodeFileComponent(s.Name));
			}
		}
		/// <summary>
		/// Gets the "ForumGroup" for the given Forum Group ID
		/// </summary>
		public virtual string ForumGroup(int groupId)
		{
			return FormatUrl("forumGroup",groupId);
		}
		
		/// <summary>
		/// Gets the "PostPendingModeration" posts for the given Forum Section ID
		/// </summary>
		public virtual string PostPendingModeration(int forumID)
		{
			return FormatUrl("post_PendingModeration", forumID);
		}
		
		/// <summary>
		/// Gets the QuickReply
		/// </summary>
		public virtual string QuickReply
		{
			get{return FormatUrl("post_QuickReply");}
		}

		/// <summary>
		/// Gets the "ForumSubscriptions" 
		/// </summary>
		public virtual string ForumSubscriptions
		{
			get
			{
				return FormatUrl("forumSubscriptions");
			}
		}

		public virtual string ThreadNavigation(int postID, ThreadNavigationType type)
		{
			return FormatUrl("thread_Navigation", postID, type.ToString());
		}
		
		/// <summary>
		/// Gets the "thread" url
		/// </summary>
		public virtual string Thread(int threadID)
		{
			return FormatUrl("thread", threadID);
		}

		/// <summary>
		/// Gets the "paged thread posts" url
		/// </summary>
		public virtual string ThreadPagedFormat(int threadID)
		{
			// The literal {0} is left in the URL for callers to fill with a page number through
			// String.Format.
			return FormatUrl("thread_Paged", threadID, "{0}");			
		}

		/// <summary>
		/// Gets the "paged thread posts" url
		/// </summary>
		public virtual string ThreadPaged(int threadID,int page)
		{
			return FormatUrl("thread_Paged", threadID, page);			
		}

		public virtual string PostInThreadedView(int threadID, int postID)
		{
			return FormatUrl("post_InThreadedView", threadID, postID);
		}

		/// <summary>
		/// Gets the "create new post" url. 
		/// </summary>
		public virtual string PostCreate(int forumID)
		{
			return FormatUrl("post_Create", forumID);
		}

		/// <summary>Gets the "reply to post" url</summary>
		public virtual string PostReply(int postID)
		{
			return FormatUrl("post_Reply", postID);
		}

        /// <summary>Gets the "Permalink" url for a post</summary>
        public virtual string PostPermaLink(int threadID, int postID)
        {
            return FormatUrl("post_PermaLink", threadID, postID);
        }
        /// <summary>
		/// Gets the "quote and reply to post" url
		/// </summary>
		public virtual string PostReply(int postID, bool isQuote)
		{
			return FormatUrl("post_Quote", postID, isQuote);
		}
		
		public virtual string PostReplyAsAnswer(int postID, bool isQuote)
		{
			return FormatUrl("post_QuoteAnswer", postID, isQuote);
		}
		/// <summary>
		/// Get the "edit post" url
		/// </summary>
		public virtual string PostEdit(int postID, string returnUrl)
		{
			return FormatUrl("post_Edit", postID, returnUrl);
		}
		
		/// <summary>
		/// Get the "delete post" url
		/// </summary>
		public virtual string PostDelete(int postID, string returnUrl)
		{
			return FormatUrl("post_Delete", postID, returnUrl);
		}

		/// <summary>
		/// Get the "upload attachment" uri
		/// </summary>
		public virtual string UploadAttachment(int sectionID)
		{
			return FormatUrl("post_UploadAttachment", sectionID);
		}

		/// <summary>
		/// Get the "threadview" uri
		/// </summary>
		public virtual string PostsThreadView(ThreadViewMode mode)
		{
			switch(mode)
			{
				case(ThreadViewMode.ActiveOnly):
					return this.PostsActive;
				case(ThreadViewMode.MyPostsOnly):
					return CommunityServer.Components.SiteUrls.Instance().UserMyForums;
				case(ThreadViewMode.NotRead):
					return this.PostsNotRead;
				case(ThreadViewMode.Unanswered):
					return this.PostsUnanswered;
				case(ThreadViewMode.VideosOnly):
					return this.PostsVideos;
				default:
					return CommunityServer.Components.SiteUrls.Instance().ForumsHome;
			}
		}

		/// <summary>
		/// Gets the Unanswered Posts URI
		/// </summary>
		public virtual string PostsUnanswered
		{
			get 
			{
				//we need to remove the query string because it doesn't work without it
				string url = FormatUrl("post_Unanswered");
				// Any query string is cut off; index above 1 means a "?" at position 0 or 1 is
				// kept.
				int index = url.IndexOf("?",0);
				if (index > 1)
				{
					url = url.Substring(0,index);
				}
				return url; 
			}
		}

		/// <summary>
		/// Gets the paged unanswered Posts url. 
		/// <remarks>This url is not in the Uri module format. To convert it, do a String.Format(PostsUnansweredPaged, 3) and you will get page 4.</remarks>
		/// </summary>
		public virtual string PostsUnansweredPaged(int forumID)
		{
			if(forumID > 0)
			{
				// With a forum the page placeholder is appended as an extra query parameter, so
				// String.Format(url, 3) gives PageIndex=3.
				return FormatUrl("post_Unanswered", forumID + "&PageIndex={0}"); 
			}
			string url = FormatUrl("post_Unanswered", forumID);
			int index = url.IndexOf("?",0);
			if (index > 1)
			{
				url = url.Substring(0,index);
			}
			// Without a forum the query string is dropped and PageIndex becomes the only
			// parameter.
			return url + "?PageIndex={0}";
		}

		/// <summary>
		/// Gets the Active Posts URI
		/// </summary>
		public virtual string PostsActive
		{
			get 
			{
				//we need to remove the query string because it doesn't work without it
				string url = FormatUrl("post_Active");
				int index = url.IndexOf("?",0);
				if (index > 1)
				{
					url = url.Substring(0,index);
				}
				return url; 
			}
		}
		public virtual string PostsVideos
		{
			get 
			{
				//we need to remove the query string because it doesn't work without it
				string url = FormatUrl("post_Videos");
				int index = url.IndexOf("?",0);
				if (index > 1)
				{
					url = url.Substring(0,index);
				}
				return url; 
			}
		}
		public virtual string PostsNotRead
		{
			get 
			{
				//we need to remove the query string because it doesn't work without it
				string url = FormatUrl("post_NotRead");
				int index = url.IndexOf("?",0);
				if (index > 1)
				{
					url = url.Substring(0,index);
				}
				return url; 
			}
		}

		/// <summary>
		/// Gets the paged Active Posts URI
		/// <remarks>This url is not in the Uri module format. To convert it, do a String.Format(PostsActivePaged, 3) and you will get page 4.</remarks>
		/// </summary>
		public virtual string PostsActivePaged(int forumID)
		{
			if(forumID > 0)
			{
				// Same scheme as unanswered posts: forum ID plus a PageIndex placeholder.
				return FormatUrl("post_Active", forumID + "&PageIndex={0}");
			}
			string url = FormatUrl("post_Active", forumID);
			int index = url.IndexOf("?",0);
			if (index > 1)
			{
				url = url.Substring(0,index);
			}
			return url + "?PageIndex={0}";
		}

		/// <summary>
		/// Gets the "print" url
		/// </summary>
		[Obsolete("PrintPost now handled by CSS")]
		public virtual string PrintPost(int postID)
		{
			return FormatUrl("post_Print", postID);
		}

		/// <summary>
		/// Gets the paged Not Read URI
		/// <remarks>This url is not in the Uri module format. To convert it, do a String.Format(PostsNotReadPaged, 3) and you will get page 4.</remarks>
		/// </summary>
		public virtual string PostsNotReadPaged(int forumID)
		{
			if(forumID > 0)
			{
				// Same scheme as unanswered posts: forum ID plus a PageIndex placeholder.
				return FormatUrl("post_NotRead", forumID + "&PageIndex={0}");
			}
			string url = FormatUrl("post_NotRead", forumID);
			int index = url.IndexOf("?",0);
			if (index > 1)
			{
				url = url.Substring(0,index);
			}
			return url + "?PageIndex={0}";
		}

		/// <summary>
		/// Gets the "rss" uri
		/// </summary>
		public virtual string RssForum(int forumID, ThreadViewMode mode)
		{
			// The mode is passed as its integer value.
			return FormatUrl("rss", forumID, (int)mode);
		}

		/// <summary>
		/// Gets the "rss" uri for a section without threads
		/// </summary>
		public virtual string RssForumThreadless(int sectionID)
		{
			return FormatUrl("rss_threadless", sectionID);
		}

		/// <summary>
		/// Gets the "post rss" uri
		/// </summary>
		public virtual string RssPost(int forumID, int postID)
		{
			return FormatUrl("rss_post", forumID, postID);
		}

		/// <summary>
		/// Gets the "rss" uri.  
		/// </summary>
		public virtual string RssAggregate(ThreadViewMode mode)
		{
			// Unlike RssForum, the mode is passed as the enum itself, not as an integer.
			return FormatUrl("rss_aggregate", mode);
		}

		/// <summary>
		/// Gets the "comment rss" uri for the given post. Accepts ThreadId or PostId as the query parameter
		/// </summary>
		public virtual string CommentRss(int sectionID, int postID)
		{
			return FormatUrl("forumCommentRss", sectionID, postID);
		}

		public virtual string EmailInformation(int sectionID)
		{
			return FormatUrl("email_information", sectionID);
		}

		public virtual string NntpInformation {
            get {return FormatUrl("nntp_information");}
        }

		public virtual string HubForum(string applicationKey)
		{
			return FormatUrl("hub_forum", applicationKey);
		}

		public virtual string HubThread(string applicationKey, int threadID)
		{
			return FormatUrl("hub_forum_thread", applicationKey, threadID);
		}
		public virtual string HubThreadPage(string applicationKey, int threadID, int pageIndex)
		{
			return FormatUrl("hub_forum_thread_paged", applicationKey, threadID, pageIndex);
		}

		public virtual string HubPost(string applicationKey, int threadID, int postID)
		{
			return FormatUrl("hub_forum_post", applicationKey, threadID, postID);
		}

		public virtual string HubPostReply(string applicationKey, int postID)
		{
			return FormatUrl("hub_forum_post_reply", applicationKey, postID);
		}

		public virtual string HubPostReplyAsAnswer(string applicationKey, int postID)
		{
			return FormatUrl("hub_forum_post_replyanswer", applicationKey, postID);
		}

		public virtual string HubPostReply(string applicationKey, int postID, bool isQuote)
		{
			return FormatUrl("hub_forum_post_quote", applicationKey, postID, isQuote);
		}

		public virtual string HubPostCreate(string applicationKey)
		{
			return FormatUrl("hub_forum_post_create", applicationKey);
		}

		public virtual string HubPostEdit(string applicationKey, int postID)
		{
			return FormatUrl("hub_forum_post_edit", applicationKey, postID);
		}

		public virtual string HubPostDelete(string applicationKey, int postID, string returnUrl)
		{
			return FormatUrl("hub_forum_post_delete", applicationKey, postID, returnUrl);
		}

		public virtual string HubModerate(string applicationKey)
		{
			return FormatUrl("hub_forum_moderate", applicationKey);
		}

		/// <summary>
		/// Gets the hub "post upload attachment" uri
		/// </summary>
		public virtual string HubPostUploadAttachment(string applicationKey)
		{
			return FormatUrl("hub_forum_post_uploadattachment", applicationKey);
		}

		public virtual string HubForumRss(string applicationKey, ThreadViewMode mode)
		{
			return FormatUrl("hub_forum_rss", applicationKey, (int) mode);
		}

		public virtual string HubForumCommentRss(string applicationKey, int postID)
		{
			return FormatUrl("hub_forum_rss_comments", applicationKey, postID);
		}

		public virtual string HubForumPostRss(string applicationKey, int postID)
		{
			return FormatUrl("hub_forum_rss_post", applicationKey, postID);
		}

		public virtual string HubEmailInformation(string applicationKey)
		{
			return FormatUrl("hub_email_information", applicationKey);
		}

		/// <summary>
		/// Gets the report url
		/// </summary>
		public virtual string Report(int reportedSectionID, int postID)
		{
			return FormatUrl("post_Report", reportedSectionID, postID);
		}

		/// <summary>
		/// Gets the Forums Control Panel Manage Forums URI
		/// </summary>
		public virtual string ControlPanel_ManageForums
		{
			get {return FormatUrl("forums_ControlPanel_ManageForums");}
		}

		/// <summary>
		/// Gets the Forums Control Panel Forum List URI
		/// </summary>
		public virtual string ControlPanel_ForumList
		{
			get {return FormatUrl("forums_ControlPanel_ForumList");}
		}
		public virtual string ControlPanel_ForumListByGroup(int groupID)
		{
			return FormatUrl("forums_ControlPanel_ForumListByGroup", groupID);
		}
		public virtual string ControlPanel_GroupList
		{
			get {return FormatUrl("forums_ControlPanel_GroupList");}
		}
		public virtual string ControlPanel_NewForum
		{
			get {return FormatUrl("forums_ControlPanel_NewForum");}
		}
		public virtual string ControlPanel_EditForum(int sectionID)
		{
			return FormatUrl("forums_ControlPanel_EditForum", sectionID);
		}

		public virtual string ControlPanel_NewGroup
		{
			get {return FormatUrl("forums_ControlPanel_NewGroup");}
		}
		public virtual string ControlPanel_EditGroup(int groupID)
		{
			return FormatUrl("forums_ControlPanel_EditGroup", groupID);
		}
		/// <summary>
		/// Gets the Forums Control Panel Default Permission List URI
		/// </summary>
		public virtual string ControlPanel_DefaultPermissionList
		{
			get {return FormatUrl("forums_ControlPanel_DefaultPermissionList");}
		}
		/// <summary>
		/// Get Group Post Options
		/// </summary>
		public virtual string ControlPanel_PostOptions
		{
			get {return FormatUrl("forums_ControlPanel_PostOptions");}
		}
		/// <summary>
		/// Gets the "taghome" url
		/// </summary>
		public virtual string TagsHome()
		{
			return FormatUrl("forums_alltags");
		}
		/// <summary>
		/// Gets the "browse by tag" url
		/// </summary>
		public virtual string TagsBrowser(string[] tagNames)
		{
			// Each tag is encoded on its own and joined with slashes, so "a b" and "c" form one
			// path; an empty array gives an empty path and null throws.
			StringBuilder sb = new StringBuilder();
			foreach(string t in tagNames)
			{
				if(sb.Length > 0)
				{
					sb.Append("/");
				}
				sb.Append(Globals.UrlEncodePathComponent(t));
			}
			
			return FormatUrl("forums_tags", sb.ToString());
		}
		public virtual string TagsHome(int groupID)
		{
			return FormatUrl("forums_group_alltags", groupID);
		}
		public virtual string TagsBrowser(int groupID, string[] tagNames)
		{
			// Tags are joined the same way as TagsBrowser, scoped to a group.
			StringBuilder sb = new StringBuilder();
			foreach(string t in tagNames)
			{
				if(sb.Length > 0)
				{
					sb.Append("/");
				}
				sb.Append(Globals.UrlEncodePathComponent(t));
			}
			
			return FormatUrl("forums_group_tags", groupID, sb.ToString());
		}
		public virtual string ForumTagsHome(int sectionID)
		{
			return FormatUrl("forums_forum_alltags", sectionID);
		}
		public virtual string ForumTagsBrowser(int sectionID, string[] tagNames)
		{
			// Tags are joined the same way as TagsBrowser, scoped to a forum section.
			StringBuilder sb = new StringBuilder();
			foreach(string t in tagNames)
			{
				if(sb.Length > 0)
				{
					sb.Append("/");
				}
				sb.Append(Globals.UrlEncodePathComponent(t));
			}
			
			return FormatUrl("forums_forum_tags", sectionID, sb.ToString());
		}
		public virtual string EmbedForum(int sectionID)
		{
			return FormatUrl("forum_embedded", sectionID);
		}
	}
}
