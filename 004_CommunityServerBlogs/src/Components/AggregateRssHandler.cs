/*
 * Builds the site-wide RSS feed of aggregated blog posts. ProcessFeed first reads the optional
 * group, display type and tag filters from the query string into fields, then calls the base
 * ProcessFeed. CacheKey and BuildFeed are overrides that both read those same fields, so the key
 * varies with every input that shapes the query. BuildFeed runs an aggregate post query capped at
 * the configured post count and wraps the XML from an AggregateRssWriter in a CachedFeed.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using Valbeto.Components;
using Valbeto.Tasks;

namespace CommunityServer.Blogs.Components
{
	/// <summary>
	/// Serves the aggregate RSS feed across all weblogs.
	/// </summary>
	public class AggregateRssHandler : BaseWeblogSyndicationHandler
	{
        /// <summary>
        /// Gets the current weblog.  Must be overridden by derived handlers.
        /// </summary>
        /// <value>The current weblog.</value>
        public override Weblog CurrentWeblog { get { return null; } }

        /// <summary>
        /// Gets or sets the current group.
        /// </summary>
        protected Group CurrentGroup = null;

        /// <summary>
        /// Keeps the enum's default value when the "type" parameter is absent or cannot be parsed.
        /// </summary>
        protected BlogMirrorDisplayType DisplayType;

        /// <summary>
        /// True only after ProcessFeed loaded a group for a GroupID of zero or above.
        /// </summary>
        protected bool HasGroup { get { return CurrentGroup != null; } }

        /// <summary>
        /// Gets a value indicating whether [filter by default tags].
        /// </summary>
        protected bool FilterByDefaultTags { get { return Context.Request.QueryString["unfiltered"] == null; } }

        /// <summary>
        /// Every field set here is read later by CacheKey and BuildFeed, so all of them must be
        /// assigned before the base call at the end.
        /// </summary>
        protected override void ProcessFeed()
        {
            //
            // Get the blog
            //
            int groupID = Globals.SafeInt(Context.Request.QueryString["GroupID"], -1);
            // Only IDs of zero or above trigger a lookup; -1 is the fallback passed to SafeInt.
            if (groupID > -1)
            {
                CurrentGroup = WeblogGroups.GetWeblogGroup(groupID, true, false);
            }

            if (Context.Request.QueryString["type"] != null)
            {
                try
                {
                    // The parse ignores case. A parse failure is swallowed, so DisplayType keeps
                    // its earlier value.
                    DisplayType = (BlogMirrorDisplayType)Enum.Parse(typeof(BlogMirrorDisplayType), Context.Request.QueryString["type"],
                                                                   true);
                }
                catch { }
            }

            if (CSContext.Current.Tags != null)
            {
                Tags = CSContext.Current.Tags;
                // andTags is only read when the context already supplies tags.
                if (Context.Request.QueryString["andTags"] != null)
                {
                    double temp = 0; 
                    // NumberStyles.Integer rejects decimals, so "1.5" fails and AndTags stays
                    // false. "2" parses to 2, and Convert.ToBoolean(2) is true; only 0 gives
                    // false.
                    if(double.TryParse(Context.Request.QueryString["andTags"],System.Globalization.NumberStyles.Integer, null, out temp))
                    {
                        AndTags = Convert.ToBoolean((int)temp);
                    }
                }
            }

            // True unless an "unfiltered" parameter is present with any value.
            if (FilterByDefaultTags)
            {
                WeblogConfiguration config = WeblogConfiguration.Instance();

                // With no request tags, the defaults replace them outright. Otherwise the defaults
                // are appended only when HasAggregateTags is set, and duplicates are kept: {a}
                // plus defaults {x,y} gives {a,x,y}.
                if (Tags == null || Tags.Length == 0)
                    Tags = config.DefaultAggregateTags;
                else
                    if (WeblogConfiguration.Instance().HasAggregateTags)
                    {
                        //need to union up tags...no correct tags as this is aggregate feed
                        string[] tagUnion = new string[Tags.Length + config.DefaultAggregateTags.Length];
                        Array.Copy(Tags, tagUnion, Tags.Length);
                        Array.Copy(config.DefaultAggregateTags, 0, tagUnion, Tags.Length, config.DefaultAggregateTags.Length);
                        Tags = tagUnion;
                    }
            }

            base.ProcessFeed();

        }

        protected string[] Tags = null;
        protected bool AndTags = false;

        /// <summary>
        /// Example key for site 1, display type 0, a non-administrator and no group or tags:
        /// "WeblogAggregate:1:Type:0:IsAdministrator:False:IndividualRss".
        /// </summary>
        protected override string CacheKey
        {
            get
            {
                CSContext csContext = CSContext.Current;
                bool isAdministrator = ApplicationSet.Applications[ApplicationType.Blog].IsApplicationAdministrator();
                //we need to check this since each instance of an application can have its own
                //decorator environment, such as some displaying certain moderated options 

                System.Text.StringBuilder cache = new System.Text.StringBuilder();
                cache.Append("WeblogAggregate:")
                    .Append(csContext.SiteSettings.SettingsID.ToString())
                    .Append(":Type:")
                    .Append(((int)DisplayType).ToString())
                    .Append(":IsAdministrator:")
                    .Append(isAdministrator.ToString());

                // No separator follows ":GroupID", so group 5 appends ":GroupID5".
                if (HasGroup)
                    cache.Append(":GroupID")
                        .Append(CurrentGroup.GroupID.ToString());
                else
                    cache.Append(":IndividualRss");

                // Tags are joined in their given order, so {a,b} and {b,a} produce different keys
                // even though they run the same query.
                if ((Tags != null) && (Tags.Length > 0))
                {
                    cache.Append(":TagsRss:")
                         .Append(string.Join(",", Tags))
                        .Append(":AndTags:")
                        .Append(AndTags.ToString());
                }

                return cache.ToString();
            }
        }

        protected override CachedFeed BuildFeed()
        {
            BlogThreadQuery query = BlogThreadQuery.CreateNewAggregateQuery();
            query.BlogPostType = BlogPostType.Post;
            query.PageIndex = 0;
            // Only the first page is fetched, sized by AggregatePostCount.
            query.PageSize = WeblogConfiguration.Instance().AggregatePostCount;
            query.FirstPageOnly = false;
            query.BlogMirrorDisplayType = DisplayType;

            if (HasGroup)
                query.GroupID = CurrentGroup.GroupID;

            if ((Tags != null) && (Tags.Length > 0))
            {
                query.Tags = Tags;
                // OR matching is the default; AndTags switches the query to require all tags.
                query.LogicallyOrTags = !AndTags;
            }

            ThreadSet set = WeblogPosts.GetBlogThreads(query, true, true);

            BaseRssWriter writer = new AggregateRssWriter(set.Threads, CurrentGroup, BaseUrl);

            // Uses the post date of the first returned thread, or the current time when no threads
            // came back.
            DateTime lastModified = (set.Threads.Count > 0) ? ((WeblogPost)set.Threads[0]).PostDate : DateTime.Now;
            return new CachedFeed(lastModified, null, writer.GetXml());
        }
	}
}
