/*
 * A data control bound to one wiki. DataSource defaults to the current wiki, fetched on first
 * read. GetHyperLink turns LinkTo, which is kept in ViewState, into a link to the wiki's home,
 * history, RSS, tags, new-page or admin pages. Wikis in a hub get the Hub URL variants keyed by
 * the hub's ApplicationKey, and the admin links throw for them. When a permission check fails
 * (unless IgnoreLinkPermissions is set), or the home link's wiki is disabled, AutomatedVisible is
 * set to false and no link is returned.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
    public class WikiData : ObjectDataBase
    {
        #region Local Variables
        /// <summary>
        /// Null until it is assigned or found on the first DataSource read.
        /// </summary>
        Wiki _wiki;

        #endregion

        /// <summary>
        /// Get the defined hyperlink
        /// </summary>
        protected override HyperLink GetHyperLink()
        {
            HyperLink link = null;

            if (LinkTo != WikiLinkTo.Nothing)
            {
                Wiki wiki = DataSource as Wiki;

				// The context is fetched before the null check. It supplies the user for the
				// permission checks below.
				CSContext context = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

                if (wiki != null)
                {
					if (LinkTo == WikiLinkTo.HomePage)
					{
						// The home link is hidden when the wiki is disabled, or when it sits in a
						// hub and hubs have wikis turned off.
						if (wiki.Enabled == false || (wiki.Hub != null && CommunityServer.Hubs.Components.HubConfiguration.Instance().IsSubApplicationDisabled(ApplicationType.ApplicationKeyWikis)))
							AutomatedVisible = false;
						else
						{
							link = new HyperLink();
							if (wiki.Hub == null)
								link.NavigateUrl = WikiUrls.Instance().View(wiki);
							else
								link.NavigateUrl = WikiUrls.Instance().HubWiki(wiki.Hub.ApplicationKey);
						}
					}
					else if (LinkTo == WikiLinkTo.ControlPanel)
					{
						// The permission check runs before the hub check, so only a permitted user
						// reaches the exception for hub wikis.
						if (IgnoreLinkPermissions || WikiPermissions.Validate(wiki, Permission.FullControl, context.User))
						{
							link = new HyperLink();
							if (wiki.Hub == null)
								link.NavigateUrl = WikiUrls.Instance().ControlPanel_HomeAdmin;
							else
								throw new InvalidOperationException("The 'ControlPanel' link is not valid for wikis within hubs");
						}
						else
							AutomatedVisible = false;
					} 
					else if (LinkTo == WikiLinkTo.CreatePage)
					{
						if (IgnoreLinkPermissions || WikiPermissions.Validate(wiki, Permission.CreateThreads, context.User))
						{
							link = new HyperLink();
							if (wiki.Hub == null)
							{
								// When a current page is found, it is included in the new-page
								// URL.
								CommunityServer.Wikis.Components.Page page = WikiControlUtility.Instance().GetCurrentPage(this);
								if (page != null)
									link.NavigateUrl = WikiUrls.Instance().AddPage(wiki, page);
								else
									link.NavigateUrl = WikiUrls.Instance().AddPage(wiki);
							}
							else
							{
								CommunityServer.Wikis.Components.Page page = WikiControlUtility.Instance().GetCurrentPage(this);
								if (page != null)
									link.NavigateUrl = WikiUrls.Instance().HubAddPage(wiki.Hub.ApplicationKey, page);
								else
									link.NavigateUrl = WikiUrls.Instance().HubAddPage(wiki.Hub.ApplicationKey);
							}
						}
						else
							AutomatedVisible = false;
					}
					else if (LinkTo == WikiLinkTo.CreateWiki)
					{
						if (IgnoreLinkPermissions || WikiPermissions.Validate(wiki, Permission.FullControl, context.User))
						{
							link = new HyperLink();
							if (wiki.Hub == null)
								link.NavigateUrl = WikiUrls.Instance().ControlPanel_NewWiki;
							else
								throw new InvalidOperationException("The 'CreateWiki' link is not valid for wikis within hubs");
						}
						else
							AutomatedVisible = false;
					}
					else if (LinkTo == WikiLinkTo.History)
					{
						// History, RSS and Tags links have no permission check.
						link = new HyperLink();
						if (wiki.Hub == null)
							link.NavigateUrl = WikiUrls.Instance().History(wiki);
						else
							link.NavigateUrl = WikiUrls.Instance().HubHistory(wiki.Hub.ApplicationKey);
					}
					else if (LinkTo == WikiLinkTo.ManageWiki)
					{
						if (IgnoreLinkPermissions || WikiPermissions.Validate(wiki, Permission.FullControl, context.User))
						{
							link = new HyperLink();
							if (wiki.Hub == null)
								link.NavigateUrl = WikiUrls.Instance().ControlPanel_Manage(wiki.ID);
							else
								throw new InvalidOperationException("The 'ControlPanel' link is not valid for wikis within hubs");
						}
						else
							AutomatedVisible = false;
					}
					else if (LinkTo == WikiLinkTo.RSS)
					{
						link = new HyperLink();

						if (wiki.Hub == null)
							link.NavigateUrl = WikiUrls.Instance().RSS(wiki);
						else
							link.NavigateUrl = WikiUrls.Instance().HubRSS(wiki.Hub.ApplicationKey);

						// The RSS link also adds a feed auto-discovery entry to the page head,
						// using the absolute URL.
						CommunityServer.Controls.Head.AddRssAutoDiscovery(wiki.Name, Globals.FullPath(link.NavigateUrl), this.Context);
					}
					else if (LinkTo == WikiLinkTo.Tags)
					{
						link = new HyperLink();
						if (wiki.Hub == null)
							link.NavigateUrl = WikiUrls.Instance().TagBrowser(wiki);
						else
							link.NavigateUrl = WikiUrls.Instance().HubTagBrowser(wiki.Hub.ApplicationKey);
					}
                }
            }

            // Null when LinkTo is Nothing, when there is no wiki, or when the link was hidden.
            return link;
        }

		#region Base Property Overrides

		/// <summary>
		/// Gets or sets the current data source.
		/// </summary>
		public override object DataSource
		{
			get
			{
				// If no current wiki is found, _wiki stays null and the lookup is tried again on
				// the next read.
				if (_wiki == null)
					_wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
				return _wiki;
			}
			set
			{
				// Null and any non-Wiki value are both rejected with InvalidCastException.
				if (value is Wiki)
					_wiki = value as Wiki;
				else
					throw new System.InvalidCastException("DataSource must be a valid Wiki object");
			}
		}
		#endregion

		public WikiLinkTo LinkTo
		{
			// Falls back to Nothing when ViewState has no value, so an unset control renders no
			// link.
			get { return (WikiLinkTo)(ViewState["LinkTo"] ?? WikiLinkTo.Nothing); }
			set { ViewState["LinkTo"] = value; }
		}
	}
}
