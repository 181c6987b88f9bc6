/*
 * Plugs wikis into the CommunityServer application set. It reports the wikis' type, name, home
 * URI, enabled flag and supported features, and passes file, tag, hub and theme requests on to
 * Wikis, WikiUrls and WikiConfiguration. Context-aware members look up the current Wiki in
 * CSContext. When that wiki belongs to a hub, they defer to the tags application with the current
 * context. Otherwise they scope the query to that wiki. With no current wiki, or when
 * useCurrentContext is false, they fall back to all wikis.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Xml;
using CommunityServer.Components;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// Summary description for WikiApplication.
	/// </summary>
	public class WikiApplication : CSApplicationData
	{
		public override ApplicationType ApplicationType
		{
			get
			{
				return ApplicationType.ApplicationKeyWikis;
			}
		}

		public override string Name
		{
			get
			{
				return "Wiki";
			}
		}

		public override Uri HomeUri
		{
			get
			{
				return new Uri(Globals.FullPath(WikiUrls.Instance().Home));
			}
		}

		public override bool Enabled
		{
			get
			{
				return WikiConfiguration.Instance().Enabled;
			}
		}

		public override void SetEnabledStatus(bool enabled)
		{
			// The flag is changed on the loaded configuration and written back with Save.
			WikiConfiguration wikiConfiguration = WikiConfiguration.GetConfig(false);
			wikiConfiguration.Enabled = enabled;
			wikiConfiguration.Save();
		}

		public override IPageContext GetPageContext(System.Web.UI.Page page)
		{
			return new CommunityServer.Wikis.Controls.WikiPageContext(page);
		}

		public override bool IsSearchable
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsTags
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsFileStorage
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns null when there is no current wiki or when Wikis.AddFile returns no file.
		/// </summary>
		public override ICentralizedFile AddFile(string fileName, Stream stream, int contentLength)
		{
			CSContext context = CSContext.Current;
			ICentralizedFile icf = null;

			Wiki wiki = context.GetCurrent<Wiki>();
			if (wiki != null)
			{
				File file = Wikis.AddFile(wiki, fileName, stream, contentLength, true);
				if (file != null)
				{
					icf = file.CentralizedFile;
				}
			}
			return icf;
		}


		public override Uri GetTagBrowserUri(bool useCurrentContext)
		{
			if (useCurrentContext)
			{
				CSContext context = CSContext.Current;
				Wiki wiki = context.GetCurrent<Wiki>();
				if (wiki != null)
				{
					// Hub wikis share the tags application's browser, so the wiki-specific URL is
					// used only outside hubs.
					if (wiki.Hub != null)
						return ApplicationSet.Applications[ApplicationType.ApplicationKeyTags].GetTagBrowserUri(true);
					else
						return new Uri(Globals.FullPath(WikiUrls.Instance().TagBrowser(wiki)));
				}
			}

			return new Uri(Globals.FullPath(WikiUrls.Instance().TagBrowser()));
		}

		public override Uri GetTagBrowserUri(string[] filterTags, bool useCurrentContext)
		{
			if (useCurrentContext)
			{
				CSContext context = CSContext.Current;
				Wiki wiki = context.GetCurrent<Wiki>();
				if (wiki != null)
				{
					if (wiki.Hub != null)
						return ApplicationSet.Applications[ApplicationType.ApplicationKeyTags].GetTagBrowserUri(filterTags, true);
					else
						return new Uri(Globals.FullPath(WikiUrls.Instance().TagBrowser(wiki, filterTags)));
				}
			}

			return new Uri(Globals.FullPath(WikiUrls.Instance().TagBrowser(filterTags)));
		}

		public override Uri GetTagsRssUri(string[] filterTags, bool logicallyOrTags, bool useCurrentContext)
		{
			// No tag RSS feed is offered, whatever the arguments.
			return null;
		}

		public override Collection<ITag> GetTags(bool useCurrentContext)
		{
			if (useCurrentContext)
			{
				CSContext context = CSContext.Current;
				Wiki wiki = context.GetCurrent<Wiki>();
				if (wiki != null)
				{
					if (wiki.Hub != null)
						return ApplicationSet.Applications[ApplicationType.ApplicationKeyTags].GetTags(true);
					else
						return Globals.MakeCollection<ITag>(Wikis.GetTags(wiki));
				}
			}

			return Globals.MakeCollection<ITag>(Wikis.GetTags());
		}

		public override Collection<ITag> GetTags(string[] filterTags, bool useCurrentContext)
		{
			if (useCurrentContext)
			{
				CSContext context = CSContext.Current;
				Wiki wiki = context.GetCurrent<Wiki>();
				if (wiki != null)
				{
					if (wiki.Hub != null)
						return ApplicationSet.Applications[ApplicationType.ApplicationKeyTags].GetTags(filterTags, true);
					else
						return Globals.MakeCollection<ITag>(Wikis.GetTags(wiki, filterTags));
				}
			}

			return Globals.MakeCollection<ITag>(Wikis.GetTags(filterTags));
		}

		public override PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, bool useCurrentContext, int pageIndex, int pageSize)
		{
			if (useCurrentContext)
			{
				CSContext context = CSContext.Current;
				Wiki wiki = context.GetCurrent<Wiki>();
				if (wiki != null)
				{
					// useCurrentContext is always true on this branch, so the tags application
					// also uses the current context.
					if (wiki.Hub != null)
						return ApplicationSet.Applications[ApplicationType.ApplicationKeyTags].GetTaggedContent(filterTags, logicallyOrTags, useCurrentContext, pageIndex, pageSize);
					else
					{
						PagedSet<Page> pages = Wikis.GetPages(wiki, filterTags, logicallyOrTags, pageIndex, pageSize);
						// The pages list is wrapped as taggable content, keeping the same page
						// index, page size and total count.
						return new PagedSet<ITaggableContent>(pageIndex, pageSize, pages.TotalItems, (IList)pages.Items);
					}
				}
			}

			PagedSet<Page> pgs = Wikis.GetPages(filterTags, logicallyOrTags, pageIndex, pageSize);
			return new PagedSet<ITaggableContent>(pageIndex, pageSize, pgs.TotalItems, (IList)pgs.Items);
		}

		public override IApplicationContext GetApplicationContext(CSContext csContext)
		{
			return new WikisContext(csContext);
		}

		/// <summary>
		/// -1 means not counted yet. The first read asks for one page of ten wikis only to learn
		/// TotalItems. The count is then kept for the life of this instance and never refreshed.
		/// </summary>
		private int _wikiCount = -1;
		public int WikiCount
		{
			get
			{
				if (_wikiCount == -1)
				{
					PagedSet<Wiki> wikis = Wikis.GetWikis(0, 10);
					_wikiCount = wikis.TotalItems;
				}
				return _wikiCount;
			}
		}

		public override bool SupportsFavorites
		{
			get { return false; }
		}

		public override PagedSet<IFavorableContent> GetFavorites(User user, int pageIndex, int pageSize)
		{
			// Always returns an empty set, in line with SupportsFavorites being false.
			return new PagedSet<IFavorableContent>(pageIndex, pageSize);
		}

		public override bool SupportsHubs
		{
			get
			{
				return true;
			}
		}

		public override IContentContainer GetContainer(Hub hub, bool enabledOnly)
		{
			// A hub's wiki is found by the hub's SectionID.
			return Wikis.GetWikiByHub(hub.SectionID);
		}

		public override object ParseThemeConfiguration(XmlNode node)
		{
			return new WikiThemeConfiguration(node);
		}

		public override int GetMaximumMediaHeight()
		{
			CSContext context = CSContext.Current;
			ThemeConfigurationData data = context.GetCurrent<ThemeConfigurationData>();
			if (data != null)
			{
				// The as cast gives null when the wikis entry is not a WikiThemeConfiguration.
				// That case, and a missing MediaSize, fall through to the base limit.
				WikiThemeConfiguration wtc = data.ThemeConfiguration.ApplicationConfiguration[ApplicationType.ApplicationKeyWikis] as WikiThemeConfiguration;
				if (wtc != null && wtc.MediaSize != null)
				{
					return wtc.MediaSize.GetMaxHeight(data);
				}
			}

			return base.GetMaximumMediaHeight();
		}

		public override int GetMaximumMediaWidth()
		{
			CSContext context = CSContext.Current;
			ThemeConfigurationData data = context.GetCurrent<ThemeConfigurationData>();
			if (data != null)
			{
				// The same lookup as for height, using the width limit.
				WikiThemeConfiguration wtc = data.ThemeConfiguration.ApplicationConfiguration[ApplicationType.ApplicationKeyWikis] as WikiThemeConfiguration;
				if (wtc != null && wtc.MediaSize != null)
				{
					return wtc.MediaSize.GetMaxWidth(data);
				}
			}

			return base.GetMaximumMediaWidth();
		}

		public override void ClearCSModules()
		{
			WikiEvents.ClearCSModules();
		}
	}
}
