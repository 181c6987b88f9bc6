using System.Web;
using System.Text;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Wikis.Components
{
	/// <summary>
	/// This is the WikiUrls implementation for use in Community Server.
	/// </summary>
	public class WikiUrls : ApplicationUrls
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:WikiUrls"/> class.
		/// </summary>
		public WikiUrls()
		{
		}

		/// <summary>
		/// The static constructor resolves the default instance once per application domain, so a
		/// change to the provider configuration takes effect only after a restart.
		/// </summary>
		static WikiUrls()
		{
			CreateDefaultCommonProvider();
		}


		/// <summary>
		/// Gets the current <see cref="T:WikiUrls"/> instance.
		/// </summary>
		/// <returns>Returns the current <see cref="T:WikiUrls"/> instance.</returns>
		public static WikiUrls Instance()
		{
			return _defaultInstance;
		}

		/// <summary>
		/// Gets the current <see cref="T:WikiUrls"/> instance.
		/// </summary>
		/// <param name="dataProvider">An instance of <see cref="P:Valbeto.Common.Components.Provider"/> provided by your extension.</param>
		/// <returns>Returns the current <see cref="T:WikiUrls"/> instance.</returns>
		public static WikiUrls Instance(Valbeto.Common.Components.Provider dataProvider)
		{
			// Instances are cached under the provider name, so two providers sharing a name would
			// share one cached object.
			WikiUrls obj = CommunityServer.Components.CSCache.Get(dataProvider.Name) as WikiUrls;

			if (obj == null)
			{
				// This runs only on a cache miss; if Invoke returns something other than a
				// WikiUrls, null is cached and returned.
				obj = CommunityServer.Components.DataProviders.Invoke((CommunityServer.Provider)dataProvider) as WikiUrls;

				CommunityServer.Components.CSCache.Max(dataProvider.Name, obj);
			}

			return obj;
		}

		/// <summary>
		/// The <see cref="P:Valbeto.Common.Components.Provider.Name"/> value used for both the data provider and the common provider used for instances of <see cref="T:WikiUrls"/>.
		/// </summary>
		public static readonly string WikiUrlsProviderName = "WikiUrlsProvider";

		private static WikiUrls _defaultInstance = null;

		/// <summary>
		/// Creates an instance of <see cref="T:WikiUrls"/> using the default extension <see cref="P:Valbeto.Common.Components.Provider.Name"/>
		/// </summary>
		private static void CreateDefaultCommonProvider()
		{
			// A configured provider under WikiUrlsProviderName replaces the built-in URL builder;
			// without one, a plain WikiUrls is used, so Instance() never returns an instance that
			// depends on configuration being present.
			CommunityServer.Provider defaultProvider = (CommunityServer.Provider)CommunityServer.Configuration.CSConfiguration.GetConfig().Providers[WikiUrlsProviderName];

			if (defaultProvider != null)
				_defaultInstance = CommunityServer.Components.ApplicationUrls.CreateInstance(defaultProvider) as WikiUrls;
			else
				_defaultInstance = new WikiUrls();
		}

		/// <summary>
		/// Gets the default URL for a list of wikis.
		/// </summary>
		/// <value>The default URL for a list of wikis.</value>
		public string Home
		{
			get { return FormatUrl("wikishome"); }
		}

		/// <summary>
		/// Gets the URL to the wiki tag browser interface.
		/// </summary>
		/// <returns>Returns the URL to the wiki tag browser interface.</returns>
		public string TagBrowser()
		{
			return FormatUrl("wikis_alltags");
		}

		/// <summary>
		/// Gets the URL to the wiki tag browser interface, for a set of tags.
		/// </summary>
		/// <param name="tagNames">The key tags to include in the URL.</param>
		/// <returns>Returns the URL to the wiki tag browser interface, for a set of tags.</returns>
		public string TagBrowser(string[] tagNames)
		{
			// Tags are joined with "/" and each is encoded on its own, so a slash inside a tag
			// name cannot split it into two path segments. For example, the tags "a b" and "c"
			// give one path such as "a%20b/c", depending on the encoder.
			StringBuilder tagNamesCombined = new StringBuilder();

			foreach (string tagName in tagNames)
			{
				// The separator goes in only before the second and later tags, so an empty array
				// gives an empty string and a single tag gives no slash.
				if (tagNamesCombined.Length > 0)
					tagNamesCombined.Append("/");

				tagNamesCombined.Append(Globals.UrlEncodePathComponent(tagName));
			}

			return FormatUrl("wikis_tags", tagNamesCombined.ToString());
		}

		/// <summary>
		/// Gets the default URL for a single wiki.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <returns>Returns the URL to the wiki.</returns>
		public string View(Wiki wiki)
		{
			// Wiki URLs are keyed by ApplicationKey, not the numeric ID, so renaming the key
			// changes every wiki link.
			return FormatUrl("wiki_ViewWikiPages", wiki.ApplicationKey);
		}

		/// <summary>
		/// Gets the URL to the view a wiki's history.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <returns>The URL to the wiki's history.</returns>
		public string History(Wiki wiki)
		{
			return FormatUrl("wiki_ViewHistory", wiki.ApplicationKey);
		}

		/// <summary>
		/// Gets the URL for the RSS feed for a single wiki.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <returns>Returns the URL to the RSS feed for a single wiki.</returns>
		public string RSS(Wiki wiki)
		{
			return FormatUrl("wiki_RSS", wiki.ApplicationKey);
		}

		/// <summary>
		/// Gets the URL to the wiki tag browser interface.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <returns>Returns the URL to the wiki tag browser interface.</returns>
		public string TagBrowser(Wiki wiki)
		{
			return FormatUrl("wikis_wiki_alltags", wiki.ApplicationKey);
		}

		/// <summary>
		/// Gets the URL to the wiki tag browser interface, for a set of tags.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <param name="tagNames">The key tags to include in the URL.</param>
		/// <returns>Returns the URL to the wiki tag browser interface, for a set of tags.</returns>
		public string TagBrowser(Wiki wiki, string[] tagNames)
		{
			StringBuilder tagNamesCombined = new StringBuilder();

			foreach (string tagName in tagNames)
			{
				if (tagNamesCombined.Length > 0)
					tagNamesCombined.Append("/");

				tagNamesCombined.Append(Globals.UrlEncodePathComponent(tagName));
			}

			return FormatUrl("wikis_wiki_tags", wiki.ApplicationKey, tagNamesCombined.ToString());
		}

		/// <summary>
		/// Gets the URL to the view a wiki page.
		/// </summary>
		/// <param name="page">The wiki page.</param>
		/// <returns>The URL to the wiki page.</returns>
		public string View(Page page)
		{
			return View(page.Wiki, page.PageKey);
		}

		/// <summary>
		/// Gets the URL to the view a wiki page.
		/// </summary>
		/// <param name="wiki">The target wiki.</param>
		/// <param name="pageKey">The page key.</param>
		/// <returns>The URL to the wiki page.</returns>
		public string View(Wiki wiki, string pageKey)
		{
			// Page keys use the file-component encoding, while tags use the path-component
			// encoding, because a page key sits in the last, file-like segment of the URL.
			return FormatUrl("wiki_Page_View", wiki.ApplicationKey, Globals.UrlEncodeFileComponent(pageKey));
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <returns>The URL to add a child wiki page to a wiki.</returns>
		public string AddPage(Wiki wiki)
		{
			return FormatUrl("wiki_AddWikiPage", wiki.ApplicationKey);
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki under a specific page.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <param name="pageKey">The page key.</param>
		/// <returns>The URL to add a child wiki page to a wiki under a specific page.</returns>
		public string AddPage(Wiki wiki, string pageKey)
		{
			return FormatUrl("wiki_AddWikiPage_PageKey", wiki.ApplicationKey, Globals.UrlEncodeFileComponent(pageKey));
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki under the parent of a specified page.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <param name="page">The page whose parent should act as the parent of the new wiki page.</param>
		/// <param name="pageKey">The page key.</param>
		/// <returns>The URL to add a child wiki page to a wiki under the parent of a specified page.</returns>
		public string AddPage(Wiki wiki, Page page, string pageKey)
		{
			// This passes page.ID, not its key, to identify the page whose parent receives the new
			// page.
			return FormatUrl("wiki_AddChildWikiPage_PageKey", wiki.ApplicationKey, page.ID, Globals.UrlEncodeFileComponent(pageKey));
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki under the parent of a specified page, based upon the specified page's title.
		/// </summary>
		/// <param name="wiki">The wiki.</param>
		/// <param name="page">The page whose parent should act as the parent of the new wiki page and whose name should be used as the new wiki page name.</param>
		/// <returns>The URL to add a child wiki page to a wiki under the parent of a specified page, based upon the specified page's title.</returns>
		public string AddPage(Wiki wiki, Page page)
		{
			return FormatUrl("wiki_AddChildWikiPage", wiki.ApplicationKey, page.ID);
		}

		/// <summary>
		/// Gets the URL to add a child page under the specified page.
		/// </summary>
		/// <param name="parentPage">The parent page.</param>
		/// <returns>The URL to add a child page under the specified page.</returns>
		public string AddChildPage(Page parentPage)
		{
			return FormatUrl("wiki_Page_AddChild", parentPage.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(parentPage.PageKey));
		}

		/// <summary>
		/// Gets the URL to the edit page for the specified <see cref="T:Page"/>.
		/// </summary>
		/// <param name="page">The <see cref="T:Page"/> to edit.</param>
		/// <returns>The URL to the edit page for the specified <see cref="T:Page"/>.</returns>
		public string Edit(Page page)
		{
			return FormatUrl("wiki_Page_Edit", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}


		/// <summary>
		/// Gets the URL to the delete page for the specified <see cref="T:Page"/>.
		/// </summary>
		/// <param name="page">The <see cref="T:Page"/> to delete.</param>
		/// <returns>The URL to the delete page for the specified <see cref="T:Page"/>.</returns>
		public string Delete(Page page)
		{
			return FormatUrl("wiki_Page_Delete", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}


		/// <summary>
		/// Gets the URL to the view a wiki page's <see cref="P:Page.ModificationLog"/>.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>The URL to the page's <see cref="P:Page.ModificationLog"/>.</returns>
		public string History(Page page)
		{
			return FormatUrl("wiki_Page_History", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL to the view a wiki page's comments.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>The URL to the page's comments.</returns>
		public string Comments(Page page)
		{
			return FormatUrl("wiki_Page_Comments", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL for the RSS feed for a single wiki page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>Returns the URL to the RSS feed for a single wiki page.</returns>
		public string RSS(Page page)
		{
			return FormatUrl("wiki_Page_RSS", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL for the RSS feed for a single wiki page's comments.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>Returns the URL to the RSS feed for a single wiki comment.</returns>
		public string CommentsRSS(Page page)
		{
			return FormatUrl("wiki_Page_RSS_Comments", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL to the view a specific revision of a wiki page.
		/// </summary>
		/// <param name="pageRevision">The page revision.</param>
		/// <returns>The URL to the wiki page.</returns>
		public string View(PageRevision pageRevision)
		{
			// The revision number is the last format argument, so the route pattern must place it
			// after the encoded page key.
			return FormatUrl("wiki_Page_ViewRevision", pageRevision.Page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(pageRevision.Page.PageKey), pageRevision.RevisionNumber);
		}

		/// <summary>
		/// Gets the URL to compare two revisions of a wiki page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>Returns the URL to the page compare interface.</returns>
		public string Compare(Page page, int revisionA, int revisionB)
		{
			// The two revisions are passed in the order given; no ordering between them is
			// enforced here.
			return FormatUrl("wiki_Page_Compare", page.Wiki.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey), revisionA, revisionB);
		}

		/// <summary>
		/// Gets the URL to the edit page for the specified <see cref="T:Comment"/>.
		/// </summary>
		/// <param name="comment">The <see cref="T:Comment"/> to edit.</param>
		/// <returns>The URL to the edit page for the specified <see cref="T:Comment"/>.</returns>
		public string Edit(PageComment comment)
		{
			// Comments are addressed by wiki key and comment ID, with no page key, so this needs
			// only comment.Page and its Wiki to resolve.
			return FormatUrl("wiki_PageComment_Edit", comment.Page.Wiki.ApplicationKey, comment.ID);
		}




		/// <summary>
		/// Gets the default URL for the Wiki control panel.
		/// </summary>
		public virtual string ControlPanel_Home
		{
			// The control panel members are virtual so that a configured subclass can relocate the
			// admin screens.
			get { return FormatUrl("wiki_ControlPanel_Home"); }
		}

		/// <summary>
		/// Gets the URL to the manage page for a given Wiki
		/// </summary>
		public virtual string ControlPanel_Manage(int wikiID)
		{
			// Control panel routes take the numeric wiki ID instead of the ApplicationKey used by
			// the public routes.
			return FormatUrl("wiki_ControlPanel_Manage", wikiID);
		}

		/// <summary>
		/// Gets the default URL for the Wiki control panel admin section.
		/// </summary>
		public virtual string ControlPanel_HomeAdmin
		{
			get { return FormatUrl("wiki_ControlPanel_HomeAdmin"); }
		}

		/// <summary>
		/// Gets the URL for the wiki list in the Wiki control panel admin section.
		/// </summary>
		public virtual string ControlPanel_WikiList
		{
			get { return FormatUrl("wiki_ControlPanel_WikiList"); }
		}

		/// <summary>
		/// Gets the URL for adding a new wiki from the Wiki control panel.
		/// </summary>
		public virtual string ControlPanel_NewWiki
		{
			get { return FormatUrl("wiki_ControlPanel_NewWiki"); }
		}

		/// <summary>
		/// Gets the URL for editing a wiki from the Wiki control panel.
		/// </summary>
		/// <param name="wikiID">The wikiID.</param>
		/// <returns>Returns the URL for editing a given wiki from the Wiki control panel.</returns>
		public virtual string ControlPanel_EditWiki(int wikiID)
		{
			return FormatUrl("wiki_ControlPanel_EditWiki", wikiID);
		}

		/// <summary>
		/// Gets the a URL for the page list in the Wiki control panel.
		/// </summary>
		public virtual string ControlPanel_PageList
		{
			get { return FormatUrl("wiki_ControlPanel_WikiPages"); }
		}

		/// <summary>
		/// Gets the URL for the comment list in the Wiki control panel.
		/// </summary>
		public virtual string ControlPanel_CommentList
		{
			get { return FormatUrl("wiki_ControlPanel_WikiComments"); }
		}




		/// <summary>
		/// Gets the default URL for a single wiki.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <returns>Returns the URL to the wiki.</returns>
		public virtual string HubWiki(string hubApplicationKey)
		{
			// Group-hosted routes take the hub's application key rather than the wiki's key, so
			// the same wiki has two distinct URL sets.
			return FormatUrl("hub_wiki", hubApplicationKey);
		}

		/// <summary>
		/// Gets the URL to the view a wiki's history.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <returns>The URL to the wiki's history.</returns>
		public string HubHistory(string hubApplicationKey)
		{
			return FormatUrl("hub_wiki_ViewHistory", hubApplicationKey);
		}

		/// <summary>
		/// Gets the URL for the RSS feed for a single wiki.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <returns>Returns the URL to the RSS feed for a single wiki.</returns>
		public string HubRSS(string hubApplicationKey)
		{
			return FormatUrl("hub_wiki_RSS", hubApplicationKey);
		}

		/// <summary>
		/// Gets the URL to the wiki tag browser interface.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <returns>Returns the URL to the wiki tag browser interface.</returns>
		public string HubTagBrowser(string hubApplicationKey)
		{
			return FormatUrl("hub_wikis_wiki_alltags", hubApplicationKey);
		}

		/// <summary>
		/// Gets the URL to the wiki tag browser interface, for a set of tags.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <param name="tagNames">The key tags to include in the URL.</param>
		/// <returns>Returns the URL to the wiki tag browser interface, for a set of tags.</returns>
		public string HubTagBrowser(string hubApplicationKey, string[] tagNames)
		{
			// This uses the same joining rule as TagBrowser: tags are separated by "/", each is
			// encoded, and an empty array gives an empty segment.
			StringBuilder tagNamesCombined = new StringBuilder();

			foreach (string tagName in tagNames)
			{
				if (tagNamesCombined.Length > 0)
					tagNamesCombined.Append("/");

				tagNamesCombined.Append(Globals.UrlEncodePathComponent(tagName));
			}

			return FormatUrl("hub_wikis_wiki_tags", hubApplicationKey, tagNamesCombined.ToString());
		}

		/// <summary>
		/// Gets the URL to the view a wiki page.
		/// </summary>
		/// <param name="page">The wiki page.</param>
		/// <returns>The URL to the wiki page.</returns>
		public string HubView(Page page)
		{
			// This requires page.Wiki.Hub to be non-null; a wiki with no hub fails here, so use
			// View(Page) instead for such pages.
			return HubView(page.Wiki.Hub.ApplicationKey, page.PageKey);
		}

		/// <summary>
		/// Gets the URL to the view a wiki page.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <param name="pageKey">The page key.</param>
		/// <returns>The URL to the wiki page.</returns>
		public string HubView(string hubApplicationKey, string pageKey)
		{
			return FormatUrl("hub_wiki_Page_View", hubApplicationKey, Globals.UrlEncodeFileComponent(pageKey));
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <returns>The URL to add a child wiki page to a wiki.</returns>
		public string HubAddPage(string hubApplicationKey)
		{
			return FormatUrl("hub_wiki_AddWikiPage", hubApplicationKey);
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki under a specific page.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <param name="pageKey">The page key.</param>
		/// <returns>The URL to add a child wiki page to a wiki under a specific page.</returns>
		public string HubAddPage(string hubApplicationKey, string pageKey)
		{
			return FormatUrl("hub_wiki_AddWikiPage_PageKey", hubApplicationKey, Globals.UrlEncodeFileComponent(pageKey));
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki under the parent of a specified page.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <param name="page">The page whose parent should act as the parent of the new wiki page.</param>
		/// <param name="pageKey">The page key.</param>
		/// <returns>The URL to add a child wiki page to a wiki under the parent of a specified page.</returns>
		public string HubAddPage(string hubApplicationKey, Page page, string pageKey)
		{
			return FormatUrl("hub_wiki_AddChildWikiPage_PageKey", hubApplicationKey, page.ID, Globals.UrlEncodeFileComponent(pageKey));
		}

		/// <summary>
		/// Gets the URL to add a child wiki page to a wiki under the parent of a specified page, based upon the specified page's title.
		/// </summary>
		/// <param name="hubApplicationKey">The hub application key.</param>
		/// <param name="page">The page whose parent should act as the parent of the new wiki page and whose name should be used as the new wiki page name.</param>
		/// <returns>The URL to add a child wiki page to a wiki under the parent of a specified page, based upon the specified page's title.</returns>
		public string HubAddPage(string hubApplicationKey, Page page)
		{
			return FormatUrl("hub_wiki_AddChildWikiPage", hubApplicationKey, page.ID);
		}

		/// <summary>
		/// Gets the URL to add a child page under the specified page.
		/// </summary>
		/// <param name="parentPage">The parent page.</param>
		/// <returns>The URL to add a child page under the specified page.</returns>
		public string HubAddChildPage(Page parentPage)
		{
			// The hub key comes from the parent page's wiki, so the parent must belong to a
			// group-hosted wiki.
			return FormatUrl("hub_wiki_Page_AddChild", parentPage.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(parentPage.PageKey));
		}



		/// <summary>
		/// Gets the URL to the edit page for the specified <see cref="T:Page"/>.
		/// </summary>
		/// <param name="page">The <see cref="T:Page"/> to edit.</param>
		/// <returns>The URL to the edit page for the specified <see cref="T:Page"/>.</returns>
		public string HubEdit(Page page)
		{
			return FormatUrl("hub_wiki_Page_Edit", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL to the delete page for the specified <see cref="T:Page"/>.
		/// </summary>
		/// <param name="page">The <see cref="T:Page"/> to delete.</param>
		/// <returns>The URL to the delete page for the specified <see cref="T:Page"/>.</returns>
		public string HubDelete(Page page)
		{
			return FormatUrl("hub_wiki_Page_Delete", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL to the view a wiki page's <see cref="P:Page.ModificationLog"/>.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>The URL to the page's <see cref="P:Page.ModificationLog"/>.</returns>
		public string HubHistory(Page page)
		{
			return FormatUrl("hub_wiki_Page_History", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL to the view a wiki page's comments.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>The URL to the page's comments.</returns>
		public string HubComments(Page page)
		{
			return FormatUrl("hub_wiki_Page_Comments", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL for the RSS feed for a single wiki page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>Returns the URL to the RSS feed for a single wiki page.</returns>
		public string HubRSS(Page page)
		{
			return FormatUrl("hub_wiki_Page_RSS", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL for the RSS feed for a single wiki page's comments.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>Returns the URL to the RSS feed for a single wiki comment.</returns>
		public string HubCommentsRSS(Page page)
		{
			return FormatUrl("hub_wiki_Page_RSS_Comments", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey));
		}

		/// <summary>
		/// Gets the URL to the view a specific revision of a wiki page.
		/// </summary>
		/// <param name="pageRevision">The page revision.</param>
		/// <returns>The URL to the wiki page.</returns>
		public string HubView(PageRevision pageRevision)
		{
			return FormatUrl("hub_wiki_Page_ViewRevision", pageRevision.Page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(pageRevision.Page.PageKey), pageRevision.RevisionNumber);
		}

		/// <summary>
		/// Gets the URL to compare two revisions of a wiki page.
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>Returns the URL to the page compare interface.</returns>
		public string HubCompare(Page page, int revisionA, int revisionB)
		{
			return FormatUrl("hub_wiki_Page_Compare", page.Wiki.Hub.ApplicationKey, Globals.UrlEncodeFileComponent(page.PageKey), revisionA, revisionB);
		}
	}
}
