using System.Collections.Generic;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Bread crumbs of the tag browser: home, the tags root, then one crumb per tag of the
	/// current filter (each links to the filter up to that tag).
	/// </summary>
	public class TagBreadCrumb : PreTemplatedBreadCrumb
	{
		private List<CSLink> _crumbs;

		public virtual bool ShowHome
		{
			get { return (bool)(ViewState["ShowHome"] ?? true); }
			set { ViewState["ShowHome"] = value; }
		}

		/// <summary>
		/// Whether the tags root crumb is shown even when no tag is selected.
		/// </summary>
		public virtual bool ShowAllTags
		{
			get { return (bool)(ViewState["ShowAllTags"] ?? true); }
			set { ViewState["ShowAllTags"] = value; }
		}

		public override object DataSource
		{
			get
			{
				if (_crumbs == null)
				{
					_crumbs = new List<CSLink>();
					AddPreTagCrumbs(_crumbs);
					AddTagCrumbs(_crumbs);
				}
				return _crumbs;
			}
			set { _crumbs = value as List<CSLink>; }
		}

		/// <summary>
		/// Adds the crumbs before the tags: the site home and the tags root.
		/// </summary>
		protected virtual void AddPreTagCrumbs(List<CSLink> crumbs)
		{
			CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
			if (ShowHome)
				crumbs.Add(new CSLink(ResourceManager.GetString("home"), SiteUrls.Instance().Home));

			if (ShowAllTags || (context.Tags != null && context.Tags.Length > 0))
				crumbs.Add(new CSLink(ResourceManager.GetString("TagBreadCrumb_Root"), GetTagUrl()));
		}

		/// <summary>
		/// One crumb per tag of the current filter; crumb i links to the first i+1 tags.
		/// </summary>
		protected virtual void AddTagCrumbs(List<CSLink> crumbs)
		{
			string[] tags = CSControlUtility.Instance().GetCurrentTags(this);
			if (tags == null)
				return;

			for (int i = 0; i < tags.Length; i++)
			{
				string[] path = new string[i + 1];
				System.Array.Copy(tags, path, i + 1);
				crumbs.Add(new CSLink(tags[i], GetTagUrl(path)));
			}
		}

		/// <summary>
		/// The url of the tags root.
		/// </summary>
		protected virtual string GetTagUrl()
		{
			return SiteUrls.Instance().TagsHome;
		}

		/// <summary>
		/// The url of the tag browser filtered by the given tags.
		/// </summary>
		protected virtual string GetTagUrl(string[] tagsPath)
		{
			return SiteUrls.Instance().TagsBrowser(tagsPath);
		}
	}
}
