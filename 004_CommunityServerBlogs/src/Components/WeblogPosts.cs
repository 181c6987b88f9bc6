namespace CommunityServer.Blogs.Components
{
    using System;
    using System.Text.RegularExpressions;
    using System.Web;

    using CommunityServer;
    using CommunityServer.Components;

    using System.Collections;
    using System.Collections.Generic;

	public class WeblogPosts
	{
		WeblogPosts() {}
        
		/// <summary>
		///                     gets raw html formatted content and returns post ready html
		/// </summary>
		/// <param name="post"></param>
		public static void PreviewFormat(WeblogPost post)
		{
			PostFormatting(post);
			CSEvents.PrePost(post, post.PostID <= 0 ? ObjectState.Create : ObjectState.Update, ApplicationType.Weblog);
			CSEvents.BeforePost(post, post.PostID <= 0 ? ObjectState.Create : ObjectState.Update, ApplicationType.Weblog);
		}


		/// <summary>
		/// Adds an post to weblog db
		/// </summary>
		/// <param name="post"></param>
		/// <param name="user"></param>
		/// <param name="postID"></param>
		/// <returns></returns>
		public static BlogPostResults Add(WeblogPost post, User user, out int postID)
		{
            post.UserID = user.UserID;
			PostFormatting(post);

		    CSEvents.PrePost(post, ObjectState.Create, ApplicationType.Weblog);
            CSEvents.BeforePost(post, ObjectState.Create, ApplicationType.Weblog);

			if (post.IsPostEnabled && !post.EverTracked)
			{
				post.EverTracked = true;
				post.EnableExternalNotificatons = true;
			}

			WeblogDataProvider dataProvider = WeblogDataProvider.Instance();

			BlogPostResults retVal = dataProvider.AddPost(post, out postID);
			post.PostID = postID;

			if (retVal == BlogPostResults.OK && postID > 0)
				CSEvents.AfterPost(post, ObjectState.Create, ApplicationType.Weblog);

			if (post.IsApproved)
				WeblogPosts.ExpireCategoryTags(post.Weblog);

			return retVal;
		}


		/// <summary>
		/// Adds an post to weblog db
		/// </summary>
		/// <param name="entry"></param>
		/// <param name="user"></param>
		public static void Add(WeblogPost entry, User user)
		{
			int pid = -1;
			Add(entry, user, out pid);
		}

		/// <summary>
		/// Adds an post to weblog db
		/// </summary>
		/// <param name="entry"></param>
		public static void Add(WeblogPost entry)
		{
			Add(entry, CSContext.Current.User);
		}

		/// <summary>
		/// Updates an post in weblog db
		/// </summary>
		/// <param name="post"></param>
		/// <returns></returns>
		public static BlogPostResults Update(WeblogPost post)
		{
			return Update(post, CSContext.Current.User.UserID);
		}

		public static BlogPostResults Update(WeblogPost post, int userID)
		{
			return Update(post, userID, true);
		}

		/// <summary>
		/// Updates an post in weblog db
		/// </summary>
		/// <param name="post"></param>
		/// <param name="userID">id of user who is owener of post</param>
		/// <returns></returns>
		public static BlogPostResults Update(WeblogPost post, int userID, bool formatPost)
		{
            if (post.User == null)
                post.UserID = CSContext.Current.User.UserID;

			if (formatPost)
                PostFormatting(post);
			
            CSEvents.PrePost(post, ObjectState.Update, ApplicationType.Weblog);
            CSEvents.BeforePost(post, ObjectState.Update, ApplicationType.Weblog);

			if (post.IsPostEnabled && !post.EverTracked)
			{
				post.EverTracked = true;
				post.EnableExternalNotificatons = true;
			}
			
			WeblogDataProvider dataProvider = WeblogDataProvider.Instance();

			BlogPostResults retVal = dataProvider.UpdatePost(post, userID);
			if(retVal == BlogPostResults.OK)
			{
                CSEvents.AfterPost(post, ObjectState.Update, ApplicationType.Weblog);


                if (post.BlogPostType == BlogPostType.Post || post.BlogPostType == BlogPostType.Article)
				{
					//if the name changed, attempt to remove the old name from cache
					CSCache.RemoveByPattern(String.Format("B:{0}-P:{1}-PN:{2}", post.SectionID, post.PostID, post.HasName ? Regex.Escape(post.Name) : null));

					WeblogPosts.ExpireCategoryTags(post.Weblog); //simpler to just expire the tags when ANY post is updated
				}
			}
			return retVal;
		}

		public static void Delete(WeblogPost entry, int userId)
		{
			CSEvents.PrePost(entry, ObjectState.Delete, ApplicationType.Weblog);
			CSEvents.BeforePost(entry, ObjectState.Delete, ApplicationType.Weblog);

			EventLogs.Warn(string.Format("{3} ({0}): {1} was deleted by {2}", entry.PostID, entry.Subject, userId, entry.BlogPostTypeName), "Weblogs", 444, CSContext.Current.SettingsID);
			WeblogDataProvider data = WeblogDataProvider.Instance();
			data.DeletePost(entry.SectionID, entry.PostID, userId, entry.BlogPostType);
			ClearPostsCache(entry.Weblog, entry.PostID, entry.ParentID);

            CSEvents.AfterPost(entry, ObjectState.Delete, ApplicationType.Weblog);
		}

		public static void Delete(int sectionId, int postId, BlogPostType blogPostType, int userId) 
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			WeblogPost entry = (WeblogPost)data.GetWeblogPost(postId, false, false);
			Delete(entry, userId);
		}

		public static void ClearPostsCache(Weblog blog, int postId, int parentId)
		{
			CSCache.RemoveByPattern(string.Format("P{0}", postId));
			CSCache.RemoveByPattern(string.Format("-PID:{0}-", postId)); //get posts
			CSCache.RemoveByPattern(string.Format("-SID:{0}-", blog.SectionID)); //section 
			if (!string.IsNullOrEmpty(blog.ApplicationKey))
				CSCache.RemoveByPattern(string.Format("-AKEY:{0}-", blog.ApplicationKey));

			if (parentId > 0)
			{
				CSCache.RemoveByPattern(string.Format("P{0}", parentId));
				CSCache.RemoveByPattern(string.Format("-PARENTID:{0}-", parentId)); //remove comment cache
			}

			//this clears the last few Blog posts lists. Since we know the postId of the deleted post, we can remove better than we could with the new blog threading
			CSCache.RemoveByPattern(string.Format("B:{0}-P:{1}", blog.SectionID, postId));           //Individual Blog Posts
			CSCache.RemoveByPattern(string.Format("B:-1-P:{1}", blog.SectionID, postId));            //Individual Blog Posts
			CSCache.RemoveByPattern("B:-1-P:-1");    //User Blog Page Posts (AllBlog)
		}

		//blogpost naming convention doesnt allow for all numbers for naming.
		//post names use the following convention so we can auto-detect the name or postID in the url
		//if no name is used, the postid is used and a redirect to the named version takes place
		//name must contain at least one letter (non-number) must be 225 characters or less and is lowercase
		//also note if Subj.ToLower().Trim() is < 225 chars then just use the subject as name.
		public static readonly string PostNamePattern = @"^[0-9]*[^0-9].{0,224}$";

		internal static void PostFormatting(WeblogPost post)
		{
            CSContext csContext = CSContext.Current;  

			//Format post name
			if (post.HasName)
			{
				if (!CSRegex.WeblogPostNameRegex().IsMatch(post.Name))
					throw new ArgumentException(string.Format("Invalid Post Name format. Must match pattern {0}", CSRegex.WeblogPostNameRegex().ToString()));
			}
			else if (post.BlogPostType == BlogPostType.Post || post.BlogPostType == BlogPostType.Article)
			{
				if (post.Weblog.AutoNamePosts)
				{
					string name = CSRegex.SpacerSingleLineRegex().Replace(CSRegex.NameInvalidCharsRegex().Replace(post.Subject, " "), " ").Trim().ToLower();
					if (name.Length > 225)
						name = name.Substring(0, 225).Trim();

					if (CSRegex.WeblogPostNameRegex().IsMatch(name))
						post.Name = name;
				}
			}

			//HTML Encode the username to prevent cross site scripting
            post.SubmittedUserName = Globals.HtmlEncode(post.SubmittedUserName);

            if (post.PostID <= 0 && csContext.IsWebRequest && csContext.SiteSettings.EnableTrackPostsByIP)
            {
                string ip = csContext.Context.Request.UserHostAddress;
                if (ip != null)
                    post.UserHostAddress = ip;
            }

			if (post.BlogPostType == BlogPostType.Post || post.BlogPostType == BlogPostType.Article)
			{
				if (Globals.IsNullorEmpty(post.FormattedBody))
					post.FormattedBody = post.Body;
			}
			else post.FormattedBody = post.Body;
		}

		/// <summary>
		/// Returns a weblog post / comment
		/// </summary>
		/// <param name="postId"></param>
		/// <returns></returns>
		public static WeblogPost GetPost(int postId, bool includeCategories, bool isApproved, bool cacheable)
		{
			CSContext context = CSContext.Current;
			int settingsID = CSContext.Current.SettingsID;

			string key = "P" + postId.ToString() + "Roles" + context.RolesCacheKey + "IC" + includeCategories.ToString() + "IA" + isApproved.ToString() + "C:" + cacheable.ToString();

			//if hits of the same post in a short timespan are likely, cache in http context it  PostComments.aspx.cs and PostDetail.aspx.cs
			WeblogPost post = context.Items[key] as WeblogPost;
			if (post == null)
			{
                if (!cacheable)
                    CSCache.Update(key);

                post = CSCache<WeblogPost>.Get(key, CSCache.MinuteFactor * 2, CSCache.MinuteFactor * 2, delegate()
				{
					return (WeblogDataProvider.Instance().GetWeblogPost(postId, includeCategories, isApproved, settingsID));
				});

				context.Items[key] = post;
			}
			return post;
		}

		/// <summary>
		/// returns a full weblog post
		/// If you want to use this method to get a comment, you should use GetPost method instead.
		/// </summary>
		/// <param name="weblogId"></param>
		/// <param name="postId"></param>
		/// <returns></returns>
		public static WeblogPost GetWeblogEntry(int weblogId, int postId)
		{
			return GetPost(postId, false, true, true);
		}

		/// <summary>
		/// returns ScoredPostList. scored list contains WeblogPosts and BlogThreadData.
		/// </summary>
		/// <param name="query"></param>
		/// <param name="cachable"></param>
		/// <returns></returns>
		public static ScoredPostList GetScoredBlogThreads(BlogThreadQuery query, bool cachable)
		{
			int postsOnPage = query.PageSize;
			int page = query.PageIndex;
			query.PageSize = WeblogConfiguration.Instance(true).PostsToScore;
			query.PageIndex = 0;
			query.FirstPageOnly = true;
	
			ThreadSet threadSet = GetBlogThreads(query, cachable, true);
			IList posts = BlogRelevantPostScoringProvider.Instance().Score(threadSet.Threads, page, postsOnPage);
			query.PageSize = postsOnPage;
			query.PageIndex = page;
			return new ScoredPostList(posts, page, postsOnPage, threadSet.TotalRecords);

		}

        public static ThreadSet GetBlogThreads(BlogThreadQuery query)
        {
            return GetBlogThreads(query, true);
        }

        public static ThreadSet GetBlogThreads(BlogThreadQuery query, bool cacheable)
        {
            return GetBlogThreads(query, cacheable, false);
        }

        public static ThreadSet GetBlogThreads(BlogThreadQuery query, bool cacheable, bool isAggregate)
		{
            CSContext context = CSContext.Current;
			int settingsID = context.SettingsID;
			string key = query.Key(settingsID, ApplicationType.Weblog);
			ThreadSet posts = null;
			query.IsCacheable = cacheable;
			query.IsAggregate = isAggregate;

			posts = context.Items[key] as ThreadSet;
			if (posts == null)
			{
				//this cache time is approximate time to lapse... but it is time after the query... so actual time will be a bit longer... 
				int cacheExpireSlide = CSCache.MinuteFactor;
				int cacheExpireAbsolute = CSCache.MinuteFactor;

				if (query.BlogThreadType == BlogThreadType.Recent)
				{
					if (query.Tags == null || query.Tags.Length == 0)
					{
						if (isAggregate)
						{
							if (query.PageIndex == 0)
							{
								cacheExpireSlide = CSCache.MinuteFactor * 10;
								cacheExpireAbsolute = CSCache.MinuteFactor * 11;
							}
							else
							{
								cacheExpireSlide = cacheExpireAbsolute = CSCache.SecondFactorCalculate(30);
							}
						}
						else
						{
							if (query.PageIndex == 0)
							{
								cacheExpireSlide = cacheExpireAbsolute = CSCache.MinuteFactor * 3;
							}
						}
					}
				}

				if (!cacheable)
					CSCache.Update(key);

				posts = CSCache<ThreadSet>.Get(key, cacheExpireSlide, cacheExpireAbsolute, delegate()
				{
					return WeblogDataProvider.Instance().GetBlogThreads(query, settingsID);
				});

				context.Items[key] = posts;
			}
			return posts;
		}


		public static PostSet GetTrackedThreadsByUser(int blogId, int userId)
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			return data.GetThreadsTrackedByUser(blogId, userId);
		}

		/// <summary>
		/// Gets all posts in Spam category and classifies by spamstatus (User Moderated or Spam Moderated)
		/// Spam posts are neither approved or disapproved.
		/// the set is ordered by date, leaving the most recently created posts at the top of the set.
		/// </summary>
		/// <param name="sectionID"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="totalRecords"></param>
		/// <returns>set of posts, organized by date.</returns>
		public static List<WeblogPost> GetBlogSpamPosts(int sectionID, PostStatus spamStatus, int pageIndex, int pageSize, out int totalRecords)
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			return data.GetBlogSpamPosts(sectionID, spamStatus, pageIndex, pageSize, out totalRecords);
		}

		public static void ReviveSpamPost(int spamPostID)
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			data.ReviveSpamPost(spamPostID);
		}

		public static void DeleteSpamPost(int spamPostID)
		{
			WeblogDataProvider data = WeblogDataProvider.Instance();
			data.DeleteSpamPost(spamPostID);
		}

		//this takes a query and returns a PostSet
		public static PostSet GetPosts(BlogThreadQuery query, bool cacheable)
		{
			CSContext context = CSContext.Current;
			PostSet posts = null;
			if (cacheable)
			{
				string key = query.Key(context.SettingsID, ApplicationType.Weblog);
				posts = context[key] as PostSet;
				if (posts == null)
				{
					posts = CSCache<PostSet>.Get(key, CSCache.MinuteFactor * 2, CSCache.MinuteFactor * 2, delegate()
					{
						return WeblogDataProvider.Instance().GetPosts(query);
					});
					if (posts != null)
					{
						posts.Organize(); //subheirarchy re-organization for efficiency and navigation, which is determined during Organize (after sorting happens here)
						context[key] = posts;
					}
				}
			}
			else
			{
				posts = WeblogDataProvider.Instance().GetPosts(query);
			}
			return posts;
		}


		/// <summary>
		/// method to be used by archives viewer.
		/// </summary>
		/// <param name="weblog"></param>
		/// <returns></returns>
		public static List<ArchiveDataItem> GetPostsByMonths(Weblog weblog)
		{
			string key = "BlogMonths" + weblog.SectionID.ToString();

			return CSCache<List<ArchiveDataItem>>.Get(key, CSCache.MinuteFactor * 2, CSCache.MinuteFactor * 2, delegate()
			{
				return WeblogDataProvider.Instance().GetPostsByMonths(weblog);
			});
		}

		/// <summary>
		/// returns monthly archive
		/// </summary>
		/// <param name="weblog"></param>
		/// <param name="month"></param>
		/// <returns></returns>
		public static Dictionary<int, ArchiveDataItem> GetPostsByMonth(Weblog weblog, DateTime month)
		{
			string key = String.Format("B:{0}-M:{1}-Y:{2}", weblog.SectionID.ToString(), month.Month.ToString(), month.Year.ToString());
			return CSCache<Dictionary<int, CommunityServer.Blogs.Components.ArchiveDataItem>>.Get(key, CSCache.MinuteFactor * 5, CSCache.MinuteFactor * 5, delegate()
			{
				return WeblogDataProvider.Instance().GetPostsByMonth(weblog, month);
			});
		}

		public static ArrayList GetCategoryTags(WeblogPost post)
		{
			ArrayList categoryTags = new ArrayList();

			if (post.HasCategories)
			{
				Dictionary<string, CategoryTag> tags = WeblogPosts.GetCategoryTags(post.Weblog);

				foreach (string sCategoryName in post.Categories)
				{
					if (tags.ContainsKey(sCategoryName))
					{
						categoryTags.Add(tags[sCategoryName]);
					}
				}
			}
			return categoryTags;
		}


		/// <summary>
		/// returns full list of categories for a given blog and settings And includes 'lazy' aka 'dynamic' urls back to the category view pages
		/// </summary>
		/// <param name="weblog"></param>
		/// <returns></returns>
		public static Dictionary<string, CategoryTag> GetCategoryTags(Weblog weblog)
		{
			string key = string.Format("CategoryTags:{0}:{1}", weblog.SectionID.ToString(), weblog.SettingsID);

			Dictionary<string, CategoryTag> tags = CSCache.Get(key) as Dictionary<string, CategoryTag>;
			if (tags == null)
			{
				List<CommunityServer.Components.PostCategory> categories = PostCategories.GetCategories(weblog.SectionID, false, false);

				CSContext cs = CSContext.Current;

				BlogUrls urls = BlogUrls.Instance();
				tags = new Dictionary<string, CategoryTag>(categories.Count);

				string host = cs.HostPath;
				//foreach PostCategory create a CategoryTag, which is derived from it
				foreach (CommunityServer.Components.PostCategory pc in categories)
				{
					CategoryTag ct = new CategoryTag(pc);
					ct.Link = host + urls.IndividualCategoryPage(weblog.ApplicationKey, pc.CategoryID);
					tags[pc.Name] = ct;
				}
				CSCache.Insert(key, tags, 10);
			}
			return tags;

		}

		public static void ExpireCategoryTags(Weblog weblog)
		{
			string key = string.Format("CategoryTags:{0}:{1}", weblog.SectionID.ToString(), weblog.SettingsID.ToString());

			CSCache.Remove(key);
		}

		#region helper methods

		/// <summary>
		/// Filters the set of posts and returns the posts that passed. 
		/// The purpose of this filter is to prevent non-aggregated posts from being in aggregated lists (if the post's blog isnt aggregated by the community)
		/// </summary>
		/// <param name="posts"></param>
		/// <param name="isSectionCommunityAggregated"></param>
		/// <returns></returns>
		public static ArrayList FilterByWeblogAggregated(ArrayList posts, bool isSectionCommunityAggregated)
		{
			ArrayList filteredPosts = new ArrayList();

			foreach (WeblogPost post in posts)
				if (post.Weblog.IsCommunityAggregated == isSectionCommunityAggregated)
					filteredPosts.Add(post);

			return filteredPosts;
		}

        #endregion
    }
}
