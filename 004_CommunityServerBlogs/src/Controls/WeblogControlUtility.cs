using System;
using System.Web;
using System.Web.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// Singleton helper that finds the blog data a control works on: enclosing data containers
	/// first, then the page context (as the other applications' control utilities do).
	/// </summary>
	public class WeblogControlUtility : CSControlUtility
	{
		private static readonly WeblogControlUtility _instance = new WeblogControlUtility();

		protected WeblogControlUtility()
		{
		}

		public static new WeblogControlUtility Instance()
		{
			return _instance;
		}

		/// <summary>The blog of the current request (BlogsContext), for code without a control.</summary>
		public virtual Weblog GetCurrentWeblog()
		{
			CSContext context = CSContext.Current;
			BlogsContext blogs = context.ApplicationContexts[ApplicationType.Weblog] as BlogsContext;
			return blogs != null ? blogs.CurrentWeblog : null;
		}

		public virtual Weblog GetCurrentWeblog(Control currentControl)
		{
			return GetCurrent<Weblog>(currentControl);
		}

		/// <summary>The nearest entry (post or article), skipping feedback held by closer containers.</summary>
		public virtual WeblogPost GetCurrentWeblogPost(Control currentControl)
		{
			return FindPost(currentControl, false);
		}

		/// <summary>The nearest feedback (comment, trackback, personal comment).</summary>
		public virtual WeblogPost GetCurrentWeblogPostFeedback(Control currentControl)
		{
			return FindPost(currentControl, true);
		}

		private WeblogPost FindPost(Control currentControl, bool feedback)
		{
			WeblogPost post;
			for (DataContainer container = GetParentDataContainer(currentControl); container != null; container = GetParentDataContainer(container.Control))
			{
				post = container.Get<WeblogPost>();
				if (post != null && IsFeedback(post) == feedback)
					return post;
			}

			post = GetPageContext(currentControl.Page).GetCurrent<WeblogPost>();
			if (post != null && IsFeedback(post) == feedback)
				return post;
			return null;
		}

		private static bool IsFeedback(WeblogPost post)
		{
			return (post.BlogPostType & (BlogPostType.Comment | BlogPostType.Trackback | BlogPostType.PersonalComment)) != 0;
		}

		public virtual ArchiveDataItem GetCurrentArchiveDataItem(Control currentControl)
		{
			return GetCurrent<ArchiveDataItem>(currentControl);
		}

		/// <summary>
		/// Resolves a theme-relative url ("~/...") against the current blog's theme folder
		/// (WeblogConfiguration.ThemeLocation + theme name); the blog's SectionID is then added to
		/// the query string so theme handlers know the blog.
		/// </summary>
		public virtual string ResolveBlogThemeUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return url;

			Weblog blog = GetCurrentWeblog();
			if (blog == null)
				return url;

			if (url.StartsWith("~/"))
			{
				string themeRoot = WeblogConfiguration.Instance().ThemeLocation.TrimEnd('/') + "/" + blog.Theme + "/";
				if (themeRoot.StartsWith("~/"))
					themeRoot = Globals.ApplicationPath + themeRoot.Substring(1);
				url = themeRoot + url.Substring(2);
			}

			return ApplyUrlModification(url, "SectionID=" + blog.SectionID, null);
		}
	}
}
