/*
 * Writes an RSS feed for one category of a weblog. It reuses WeblogRssWriter but adds the category
 * name to the title and points the channel link and description at the category.
 */
using System.Collections.Generic;
using System.Xml.XPath;

using Valbeto.Common;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Blogs.Components
{
    public class WeblogCategoryRssWriter : WeblogRssWriter
    {
        protected PostCategory Category;

        public WeblogCategoryRssWriter(List<Post> posts, Weblog weblog, string baseUrl, PostCategory category)
            : base(posts, weblog, baseUrl)
        {
            this.Category = category;
        }

        protected override string Title
        {
            get
            {
                return base.Title + " : " + this.Category.Name;
            }
        }

        protected override bool AllowComments
        {
            get
            {
                // Comments are advertised only when the base allows them and the weblog's comment
                // override is also on.
                return base.AllowComments && CurrentWeblog.EnableCommentsOverride;
            }
        }

        protected override void WriteChannel()
        {
            base.BuildChannel(BlogUrls.Instance().IndividualCategoryPage(CurrentSection.ApplicationKey, Category.CategoryID), Category.Description, CurrentWeblog.DefaultLanguage);
        }
    }
}
