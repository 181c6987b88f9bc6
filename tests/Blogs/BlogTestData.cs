/*
 * Replaces the site's SQL data layer with two provider subclasses that read and write static
 * dictionaries. Start writes a config naming those providers and a SiteUrls file with a blog post
 * URL, then resets the stores and the single blog. It then loads the providers from that config
 * and installs them as the platform's default instances through Use. Tests fill Posts and
 * Categories directly, and the providers serve them and assign new IDs from fixed bases. Each test
 * calls Use(null, null) afterwards so the next one reloads providers from config.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;
using Tests.Core;

namespace Tests.Blogs
{
	/// <summary>
	/// A blog site without SQL: the site's config names the two providers below (loaded by the
	/// platform's loader); what the blog jobs read comes from memory, what they log is kept.
	/// </summary>
	public static class BlogTestData
	{
		public static readonly Dictionary<int, WeblogPost> Posts = new Dictionary<int, WeblogPost>();
		public static readonly Dictionary<int, PostCategory> Categories = new Dictionary<int, PostCategory>();
		public static Weblog Blog;
		public static readonly List<EventLogEntry> Log = new List<EventLogEntry>();

		public static void Start(CoreSite site)
		{
			// The replaced text must match the provider line in CoreSite.Config exactly. The file
			// must exist before CSConfiguration.GetConfig reads it below.
			File.WriteAllText(Path.Combine(site.Root, "communityserver.config"), CoreSite.Config.Replace(
				"<add name=\"CommonDataProvider\" type=\"CommunityServer.Data.NoSuchProvider, NoSuchAssembly\" connectionStringName=\"SiteSqlServer\" />",
				"<add name=\"CommonDataProvider\" type=\"Tests.Blogs.CommonTestProvider, Tests\" connectionStringName=\"LocalSqlServer\" />" +
				"<add name=\"WeblogDataProvider\" type=\"Tests.Blogs.WeblogTestProvider, Tests\" connectionStringName=\"LocalSqlServer\" />"));
			// The pattern captures the blog key and the trailing post ID, which the vanity URL
			// passes on as App and PostID; the date segments are matched but not captured.
			File.WriteAllText(Path.Combine(site.Root, "SiteUrls.config"), CoreSite.Urls.Replace("</locations>",
				"<location name=\"weblogs\" path=\"/blogs/\"><url name=\"weblogpostId\" path=\"{0}/archive/{1}/{2}/{3}/{4}.aspx\"" +
				" pattern=\"([^/]+)/archive/\\d+/\\d+/\\d+/(\\d+)\\.aspx\" vanity=\"post.aspx?App=$1&amp;PostID=$2\" /></location></locations>"));
			Posts.Clear();
			Categories.Clear();
			Blog = new Weblog { SectionID = 3, ApplicationKey = "myblog", Name = "My Blog", Owners = "ann" };
			// Everyone may view and post, so requests pass permission checks without a signed-in
			// member.
			Blog.PermissionSet[Roles.Everyone] = new WeblogPermission { AllowMask = Permission.View | Permission.Post };
			Log.Clear();
			// The instances come from the platform's loader reading the config just written, so
			// they get the same constructor arguments as configured providers.
			Use(DataProviders.CreateInstance((CommunityServer.Provider)CSConfiguration.GetConfig().Providers[WeblogDataProvider.WeblogDataProviderName]),
				DataProviders.CreateInstance((CommunityServer.Provider)CSConfiguration.GetConfig().Providers[CommonDataProvider.CommonDataProviderName]));
		}

		/// <summary>Sets the providers the platform keeps once per process (null: load from config again).</summary>
		public static void Use(object weblogProvider, object commonProvider)
		{
			const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
			// The fields are private, so reflection sets them; if a field were renamed, GetField
			// would return null and this line would throw.
			typeof(WeblogDataProvider).GetField("_defaultInstance", Static).SetValue(null, weblogProvider);
			typeof(CommonDataProvider).GetField("_defaultInstance", Static).SetValue(null, commonProvider);
		}
	}

	public class CommonTestProvider : CommunityServer.Data.SqlCommonDataProvider
	{
		public CommonTestProvider(string databaseOwner, string connectionString) : base(databaseOwner, connectionString) { }

		public override void WriteEventLogEntry(EventLogEntry entry) { BlogTestData.Log.Add(entry); }
		/// <summary>
		/// Every section query returns only the one blog.
		/// </summary>
		public override SectionSet GetSections(SectionQuery query) { return new SectionSet(new List<Section> { BlogTestData.Blog }); }
		/// <summary>
		/// A copy is returned, so callers that change the dictionary leave the store untouched.
		/// </summary>
		public override Dictionary<int, PostCategory> GetCategories(int forumID) { return new Dictionary<int, PostCategory>(BlogTestData.Categories); }
		public override int CreateUpdateDeleteSection(Section section, DataProviderAction action) { return section.SectionID; }

		public override int CreateCategory(PostCategory category)
		{
			// Category IDs start at 50: on an empty store the first category gets 50 and the next
			// 51.
			category.CategoryID = 50 + BlogTestData.Categories.Count;
			BlogTestData.Categories[category.CategoryID] = category;
			return category.CategoryID;
		}

		public override User GetUser(int userID, string username, bool isOnline, bool isEditable, string lastAction)
		{
			// Only the owner's name resolves, to user 2 with an e-mail; every other name yields
			// null.
			return username == "ann" ? new User { UserID = 2, Username = "ann", Email = "ann@example.org" } : null;
		}
	}

	public class WeblogTestProvider : CommunityServer.Data.WeblogSqlDataProvider
	{
		public WeblogTestProvider(string databaseOwner, string connectionString) : base(databaseOwner, connectionString) { }

		public override WeblogPost GetWeblogPost(int postID, bool includeCategories, bool isApproved, int settingsID)
		{
			WeblogPost post;
			// The category, approval and settings arguments are ignored, and an unknown ID yields
			// null.
			return BlogTestData.Posts.TryGetValue(postID, out post) ? post : null;
		}

		public override BlogPostResults AddPost(WeblogPost post, out int postId)
		{
			// Post IDs are 100 plus the number of stored posts, so after a clear the first is 100
			// and the next 101.
			postId = 100 + BlogTestData.Posts.Count;
			BlogTestData.Posts[postId] = post;
			return BlogPostResults.OK;
		}

		public override ThreadSet GetBlogThreads(BlogThreadQuery query, int settingsID)
		{
			ThreadSet set = new ThreadSet();
			// Post types are matched as bit flags, and a ParentID of -1 in the query accepts any
			// parent.
			foreach (WeblogPost post in BlogTestData.Posts.Values)
				if ((post.BlogPostType & query.BlogPostType) != 0 && (query.ParentID == -1 || post.ParentID == query.ParentID))
					set.Threads.Add(post);
			return set;
		}

		public override PostSet GetPosts(BlogThreadQuery query)
		{
			PostSet set = new PostSet();
			// This returns the post itself plus its direct children, for example post 12 and the
			// comment whose ParentID is 12.
			foreach (WeblogPost post in BlogTestData.Posts.Values)
				if (post.PostID == query.PostID || post.ParentID == query.PostID)
					set.Posts.Add(post);
			return set;
		}
	}
}
