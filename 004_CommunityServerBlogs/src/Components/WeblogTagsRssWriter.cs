/*
 * RSS writer for a blog's posts filtered by tags. It appends the tag list to the title, builds a
 * "Tags: a, b" description, and points the channel link at the tag browser for those tags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommunityServer.Components;

namespace CommunityServer.Blogs.Components
{
	public class WeblogTagsRssWriter : WeblogRssWriter
	{
		protected string[] Tags;
		protected string Description = string.Empty;

		public WeblogTagsRssWriter(List<Post> posts, Weblog weblog, string baseUrl, string[] tags) : base(posts, weblog, baseUrl)
		{
			Tags = tags;
			Description = String.Format("{0}: {1}", ResourceManager.GetString("Tags"), String.Join(", ", Tags));
		}

		protected override string Title
		{
			// For tags {a,b}, the title gains the suffix " : a, b".
			get { return base.Title + " : " + String.Join(", ", Tags); }
		}

		/// <summary>
		/// Writes the channel.
		/// </summary>
		protected override void WriteChannel()
		{
			base.BuildChannel(BlogUrls.Instance().TagsBrowser(CurrentSection.ApplicationKey, Tags),
							Description, CurrentWeblog.DefaultLanguage);
		}
	}
}
