/*
 * Lists the posts of the blog found from the enclosing data. DataSource builds a single-blog
 * thread query, lets the nested WeblogPostQuery override its paging and category loading, and
 * caches the posts it gets back. Each item is then rendered as a WeblogPostData that shows the
 * subject linked to the post.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Blogs.Controls
{
	/// <summary>
	/// List of blog posts: by default the recent posts of the current blog (QueryOverrides adjusts
	/// the query), each shown as its subject linking to the post.
	/// </summary>
	public class WeblogPostList : PreTemplatedListBase
	{
		private WeblogPostQuery _queryOverrides;
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DefaultValue(null), Browsable(false)]
		public virtual WeblogPostQuery QueryOverrides
		{
			get { return _queryOverrides; }
			set
			{
				// The old override control is taken out of Controls, so swapping it never leaves
				// two in the tree.
				if (_queryOverrides != null)
					Controls.Remove(_queryOverrides);
				_queryOverrides = value;
				if (_queryOverrides != null)
					Controls.Add(_queryOverrides);
			}
		}

		protected override void AddPropertyControls(bool dataBinding)
		{
			// Adding the query control again when the property controls are rebuilt keeps it in
			// the control tree.
			if (QueryOverrides != null)
				Controls.Add(QueryOverrides);

			base.AddPropertyControls(dataBinding);
		}

		private List<WeblogPost> _posts;
		public override object DataSource
		{
			get
			{
				if (_posts == null)
				{
					Weblog weblog = WeblogControlUtility.Instance().GetCurrentWeblog(this);
					// Without a blog nothing is cached, so the next read tries again.
					if (weblog == null)
						return null;

					BlogThreadQuery query = BlogThreadQuery.CreateNewSingleBlogQuery(weblog.SectionID);
					if (QueryOverrides != null)
						QueryOverrides.ApplyQueryOverrides(query);

					_posts = new List<WeblogPost>();
					// Each thread is cast to WeblogPost; a thread of another type would throw
					// InvalidCastException.
					foreach (Post post in WeblogPosts.GetBlogThreads(query).Threads)
						_posts.Add((WeblogPost)post);
				}
				return _posts;
			}
			set
			{
				if (value is List<WeblogPost>)
					_posts = (List<WeblogPost>)value;
				else
					throw new InvalidCastException("DataSource must be a valid List<WeblogPost> object");
			}
		}

		protected override void BindDefaultItemContent(ListItemTemplateListItem listItem, IDataItemContainer dataItemContainer)
		{
			WeblogPost post = dataItemContainer.DataItem as WeblogPost;
			if (post != null)
			{
				WeblogPostData data = new WeblogPostData();
				data.DataSource = post;
				data.Property = "Subject";
				data.LinkTo = WeblogPostLinkTo.Post;
				listItem.Controls.Add(data);
			}
		}
	}
}
