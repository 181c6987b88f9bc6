/*
 * HTTP module that redirects requests for deleted blogs, whose names are listed one per line in
 * DeletedBlogs.txt at the site root. Init hooks BeginRequest and loads the list into a field and
 * the application cache. On each request, CheckUrl tests the second URL segment after "blogs/"
 * against the list. A matching feed request is sent to /BlogDeleted.xml and any other match to
 * message page 998.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.IO;

namespace QuariFen.CommunityServerStuff.HttpModules
{
    class DeletedBlogModule : IHttpModule
    {
        /// <summary>
        /// Blog names exactly as read from the file; matching against them is case-sensitive.
        /// </summary>
        private List<string> blogList;

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(CheckUrl);
            LoadBlogList();
        }

        public void LoadBlogList()
        {
            blogList = new List<string>();
            HttpContext context = HttpContext.Current;

            // The file path is root-relative, and File.OpenText throws if the file is missing.
            string filepath = context.Server.MapPath(@"/DeletedBlogs.txt");
            StreamReader output = File.OpenText(filepath);
            while (output.Peek() != -1)
            {
                blogList.Add(output.ReadLine());
            }
            // The list is cached with a dependency on the file and a 30-day absolute expiry.
            // Eviction does not clear the field, which keeps the list already loaded.
            output.Close();

            // cache the deleted blog names
            context.Cache.Insert("DeletedBlogs", blogList,
                new System.Web.Caching.CacheDependency(filepath),
                DateTime.Now.AddDays(30),
                TimeSpan.Zero);
        }

        public void CheckUrl(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = HttpContext.Current;

            // see if we have initialized the BlogList or not
            if (blogList == null)
            {
                // The cache is only consulted while the field is null; otherwise the file is read
                // again.
                if (context.Cache["DeletedBlogs"] == null)
                {
                    LoadBlogList();
                }
                else
                {
                    blogList = context.Cache["DeletedBlogs"] as List<string>;
                }
            }

            // For "/blogs/oldname/rss.aspx" the segments are "/", "blogs/", "oldname/" and
            // "rss.aspx", so segments[2] gives "oldname" after the slash is removed.
            string[] segments = app.Request.Url.Segments;
            if (segments.Length >= 3
                && segments[1] == "blogs/"
                && blogList.Contains(segments[2].Replace("/", "")))
            {
                // so it really was in the blog list, so 301 it
                context.Response.StatusCode = 301;

                // The last segment is compared without regard to case, so "RSS.aspx" counts as a
                // feed.
                if (segments[segments.Length - 1].ToLower() == "rss.aspx"
                    || segments[segments.Length - 1].ToLower() == "atom.aspx")
                {
                    // it was a feed, give them a fake feed with a message
                    context.Response.Redirect("/BlogDeleted.xml", true);
                }
                else
                {
                    // send them to a MessageSystem page with an explanation
                    context.Response.Redirect("/Msgs/default.aspx?MessageID=998", true);
                }
            }
        }
    }
}
