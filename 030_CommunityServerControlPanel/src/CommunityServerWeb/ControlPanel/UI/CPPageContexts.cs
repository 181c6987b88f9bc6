using System;
using System.Web.UI;
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.ControlPanel.UI;
using Wiki = CommunityServer.Wikis.Components.Wiki;

namespace CommunityServerWeb.ControlPanel.UI
{
	/// <summary>Page context for blog admin pages; the application type is always Weblog.</summary>
	public class CPBlogAdminPageContext : CPPageContext
	{
		public CPBlogAdminPageContext(Page page) : base(page) { }

		public override ApplicationType CurrentApplicationType
		{
			get { return ApplicationType.Weblog; }
		}
	}

	/// <summary>Page context of the pages of one section: the page's current section comes first.</summary>
	public abstract class CPSectionPageContext<TSection> : CPPageContext where TSection : class
	{
		protected CPSectionPageContext(Page page) : base(page) { }

		/// <summary>The section the page works on (null when the page has none).</summary>
		protected abstract TSection PageSection { get; }

		public override T GetCurrent<T>()
		{
			TSection section = PageSection;
			if (section is T && Globals.MayBeType(typeof(TSection), typeof(T)))
				return section as T;
			return base.GetCurrent<T>(CurrentApplicationType);
		}
	}

	/// <summary>Page context for a blog's control panel pages.</summary>
	public class CPBlogPageContext : CPSectionPageContext<Weblog>
	{
		public CPBlogPageContext(Page page) : base(page) { }

		public override ApplicationType CurrentApplicationType
		{
			get { return ApplicationType.Weblog; }
		}

		protected override Weblog PageSection
		{
			get { BaseBlogPage page = CurrentPage as BaseBlogPage; return page == null ? null : page.CurrentWeblog; }
		}
	}

	/// <summary>Page context for a wiki's control panel pages.</summary>
	public class CPWikiPageContext : CPSectionPageContext<Wiki>
	{
		public CPWikiPageContext(Page page) : base(page) { }

		public override ApplicationType CurrentApplicationType
		{
			get { return ApplicationType.Wiki; }
		}

		protected override Wiki PageSection
		{
			get { BaseWikiPage page = CurrentPage as BaseWikiPage; return page == null ? null : page.CurrentWiki; }
		}
	}

	/// <summary>Page context for media gallery admin pages; the application type is always MediaGallery.</summary>
	public class CPMediaGalleryAdminPageContext : CPPageContext
	{
		public CPMediaGalleryAdminPageContext(Page page) : base(page) { }

		public override ApplicationType CurrentApplicationType
		{
			get { return ApplicationType.MediaGallery; }
		}
	}
}
