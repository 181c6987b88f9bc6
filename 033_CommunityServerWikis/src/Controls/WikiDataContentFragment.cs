/*
 * Builds a configurable sidebar list of wiki links and actions. AddContentControls reads the
 * context user, the current wiki and the current page, and checks wiki permissions. It then adds
 * an item for each enabled boolean setting whose conditions hold: home, RSS, follow, delete, lock
 * or unlock, manage, create wiki, control panel. The setting keys it reads are the ones
 * GetPropertyGroups declares. The creator and binder methods at the end supply the templates for
 * the follow toggle and the lock forms. If anything was added, the items are wrapped in a ul
 * carrying the configured CSS class; otherwise the container is emptied.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Valbeto.Components;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Wikis.Controls
{
	/// <summary>
	/// ContentFragment of links and actions for the Wiki application.
	/// </summary>
	public class WikiDataContentFragment : ConfigurableContentFragmentBase
	{
		
		#region ContentFragment Methods

		public override ApplicationType[] GetApplicationTypes()
		{
			return new ApplicationType[]{ApplicationType.Wiki};
		}
    
    /// <summary>
    /// Each block below runs only when its boolean setting is on, with false as the default. Wiki
    /// and page can be null, so every block that uses them tests them first. canManageWiki records
    /// whether any item was added, which decides the wrapping at the end.
    /// </summary>
    public override void AddContentControls(Control control)
    {
      CSContext csc = CSControlUtility.Instance().GetCurrentCSContext(control.Page);
      Wiki wiki = WikiControlUtility.Instance().GetCurrentWiki(control);
      Components.Page page = WikiControlUtility.Instance().GetCurrentPage(control);
      
      bool canManageWiki = false;
      // Administrator status, not a wiki permission, gates the create-wiki and control-panel links
      // further down.
      bool isWikiAdministrator = csc.User.IsWikiAdministrator;

      bool hasManageWikiPermission = WikiPermissions.Validate(wiki, Permission.Manage, csc.User); 
      WikiPermissions.Validate(wiki, Permission.View, csc.User); 
      // Deleting a page is gated by the Manage permission, the same check as
      // hasManageWikiPermission.
      bool hasDeletePermission = WikiPermissions.Validate(wiki, Permission.Manage, csc.User); 
      // Both locking and unlocking need the Modify permission.
      bool hasLockPermission = WikiPermissions.Validate(wiki, Permission.Modify, csc.User); 
      
      if (GetBoolValue("homePage", false) && wiki != null)
      {
        WikiData homeLink = new WikiData();
        homeLink.ResourceName = "Weblog_Link_Home";
        homeLink.Tag = WrappedControlTag.Li;
        homeLink.LinkTo =  WikiLinkTo.HomePage;
        control.Controls.Add(homeLink);
        canManageWiki = true;
      }

      // Page-level links need both a wiki and a page. The wiki-level RSS link further down appears
      // only when there is no page.
      if (GetBoolValue("rssPage", false) && wiki != null && page != null)
      {
        PageData pageRssLink = new PageData();
        pageRssLink.ResourceName = "Wiki_Link_PageRSS";
        pageRssLink.Tag = WrappedControlTag.Li;
        pageRssLink.LinkTo = PageLinkTo.RSS;
        control.Controls.Add(pageRssLink);
        canManageWiki = true;
      }

      if (GetBoolValue("subscribePage", false) && wiki != null && page != null)
      {
        // build control that toggles state
        PageSubscriptionToggleButton pageFollowLink = new PageSubscriptionToggleButton();
        // The page is handed over explicitly instead of being resolved by the toggle. The toggle's
        // DataSource setter would throw on null, which the page check above rules out.
        pageFollowLink.DataSource = page;
        pageFollowLink.Tag = WrappedControlTag.Li;
        // The on, off and processing templates bind unfollow, follow and "..." text. Their
        // child-control creator adds nothing, so the binders provide all of the content.
        pageFollowLink.OnTemplate = new CommunityServer.Controls.SingleBoundItemTemplate(
          new CommunityServer.Controls.SingleBoundItemTemplate.DataBinder(BindPageSubscribeButtonOnContent),
          new CommunityServer.Controls.SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls));
        pageFollowLink.OffTemplate = new CommunityServer.Controls.SingleBoundItemTemplate(
          new CommunityServer.Controls.SingleBoundItemTemplate.DataBinder(BindPageSubscribeButtonOffContent),
          new CommunityServer.Controls.SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls));
        pageFollowLink.ProcessingTemplate = new CommunityServer.Controls.SingleBoundItemTemplate(
          new CommunityServer.Controls.SingleBoundItemTemplate.DataBinder(BindPageSubscribeButtonProcessingContent),
          new CommunityServer.Controls.SingleBoundItemTemplate.ChildControlCreator(CreateDefaultContentControls));

        control.Controls.Add(pageFollowLink);
        canManageWiki = true;
      }

      if (GetBoolValue("rss", false) && wiki != null && page == null)
      {
        WikiData rssLink = new WikiData();
        rssLink.ResourceName = "Wiki_Link_RSS";
        rssLink.Tag = WrappedControlTag.Li;
        rssLink.LinkTo = WikiLinkTo.RSS;
        control.Controls.Add(rssLink);
        canManageWiki = true;
      }

      #region Manage Wiki action
      if (GetBoolValue("deleteWikiPage", false))
      {
        // The HyperLink has no Tag setting, so literal li tags wrap it by hand. NavigateUrl is
        // "#", and the onclick handler built by ModalHelper carries the delete URL.
        if (hasDeletePermission && wiki != null && page != null)
        {
          control.Controls.Add(new LiteralControl("<li>"));
          HyperLink lb = new HyperLink();
          lb = new HyperLink();

          // Wikis with a Hub use the hub delete URL; other wikis use the standard delete URL.
          if(wiki.Hub == null)
          {
            lb.Attributes["onclick"] = ModalHelper.BuildHandler(control.Page, WikiUrls.Instance().Delete(page), 500, 200, "null", true);
          }
          else
          {
            lb.Attributes["onclick"] = ModalHelper.BuildHandler(control.Page, WikiUrls.Instance().HubDelete(page), 500, 200, "null", true);
          }
        
          lb.NavigateUrl = "#";
          lb.Text = ResourceManager.GetString("Wikis_Page_Delete");
          control.Controls.Add(lb);
          control.Controls.Add(new LiteralControl("</li>"));
          canManageWiki = true;
        }
      }
      #endregion

      #region Lock Page action
      // Lock and unlock share the lockWikiPage setting. page.IsLocked picks which of the two forms
      // is built, so at most one appears.
      if (GetBoolValue("lockWikiPage", false))
      {
        if (hasLockPermission && wiki != null && page != null && !page.IsLocked)
        {
          
          LockPageForm lockPageForm = new LockPageForm();    
          lockPageForm.DataSource = page;    
          lockPageForm.Tag = WrappedControlTag.Li;  
          // GoToModifiedUrlAction is registered as the form's only success action.
          GoToModifiedUrlAction positiveAction = new GoToModifiedUrlAction();
          lockPageForm.SuccessActions = new Actions();
          lockPageForm.SuccessActions.Controls.Add(positiveAction);
          // Must equal the ID that CreateLockButtonControls gives its LinkButton, so change both
          // together.
          lockPageForm.LockButtonId = "lockButton";
          lockPageForm.FormTemplate = new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultControls), new SingleBoundItemTemplate.ChildControlCreator(CreateLockButtonControls));
          control.Controls.Add(lockPageForm);
          canManageWiki = true;
        }
      }

      #endregion

      #region Unlock Page action
      if (GetBoolValue("lockWikiPage", false))
      {
        if (hasLockPermission && wiki != null && page != null && page.IsLocked)
        {
          LockPageForm unlockPageForm = new LockPageForm();    
          unlockPageForm.DataSource = page;    
          unlockPageForm.Tag = WrappedControlTag.Li;  
          GoToModifiedUrlAction positiveAction = new GoToModifiedUrlAction();
          unlockPageForm.SuccessActions = new Actions();
          unlockPageForm.SuccessActions.Controls.Add(positiveAction);
          // Must equal the ID that CreateUnlockButtonControls gives its LinkButton.
          unlockPageForm.UnlockButtonId = "unlockButton";
          unlockPageForm.FormTemplate = new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultControls), new SingleBoundItemTemplate.ChildControlCreator(CreateUnlockButtonControls));
          control.Controls.Add(unlockPageForm);
          canManageWiki = true;
        }
      
      }

      #endregion

      if (GetBoolValue("wikiControlPanelManage", false))
      {
        // Appears only on a wiki with no current page, and only for wikis whose HubID is below 1.
        if (hasManageWikiPermission && wiki != null && wiki.HubID<1 && page == null)
        {
          WikiData controlPanelManageLink = new WikiData();
          controlPanelManageLink.ResourceName = "CF_WikiData_ControlPanelManage";
          controlPanelManageLink.Tag = WrappedControlTag.Li;
          controlPanelManageLink.LinkTo = WikiLinkTo.ManageWiki;
          control.Controls.Add(controlPanelManageLink);
          canManageWiki = true;
        }
      }

      if (GetBoolValue("createWiki", false))
      {
        // With no current wiki, the link is a plain HyperLink to the control panel's new-wiki URL,
        // wrapped in literal li tags. Inside a wiki with HubID below 1, a WikiData link is used
        // instead. For any other wiki nothing is added.
        if (isWikiAdministrator && page == null)
        {
          if (wiki == null)
          {
            control.Controls.Add(new LiteralControl("<li>"));
            HyperLink createLink = new HyperLink();
            createLink.NavigateUrl = WikiUrls.Instance().ControlPanel_NewWiki;
            createLink.Text = ResourceManager.GetString("Wiki_Link_CreateWiki");
            control.Controls.Add(createLink);
            control.Controls.Add(new LiteralControl("</li>"));

            canManageWiki = true;
          }
          else if (wiki.HubID < 1)
          {
            WikiData createWikiLink = new WikiData();
            createWikiLink.ResourceName = "Wiki_Link_CreateWiki";
            createWikiLink.Tag = WrappedControlTag.Li;
            createWikiLink.LinkTo = WikiLinkTo.CreateWiki;
            control.Controls.Add(createWikiLink);
            canManageWiki = true;
          }
        }
      }

      if (GetBoolValue("wikiControlPanel", false))
      {
        // Follows the same split as createWiki: at site level the link goes to the admin home, and
        // a wiki with HubID below 1 gets a WikiData control-panel link.
        if (isWikiAdministrator && page == null)
        {
          if (wiki == null && isWikiAdministrator != false) // build a link to the admin home page if on the site instead of the hub
          {
            control.Controls.Add(new LiteralControl("<li>"));
            HyperLink controlPanelLink = new HyperLink();
            controlPanelLink.NavigateUrl = WikiUrls.Instance().ControlPanel_HomeAdmin;
            controlPanelLink.Text = ResourceManager.GetString("Wiki_Link_ControlPanel");
            control.Controls.Add(controlPanelLink);
            control.Controls.Add(new LiteralControl("</li>"));

            canManageWiki = true;
          }
          else if (wiki != null && wiki.HubID < 1)
          {
            WikiData controlPanelLink = new WikiData();
            controlPanelLink.ResourceName = "Wiki_Link_ControlPanel";
            controlPanelLink.Tag = WrappedControlTag.Li;
            controlPanelLink.LinkTo = WikiLinkTo.ControlPanel;
            control.Controls.Add(controlPanelLink);
            canManageWiki = true;
          }
        }
      }

      if (canManageWiki)
      {
        // AddAt(0) puts the opening ul ahead of every item added above, and the closing tag goes
        // last. All items therefore sit in one list styled by listCssClass, which defaults to
        // CommonSidebarList.
        control.Controls.AddAt(0,new LiteralControl(string.Format("<ul class='{0}'>", GetStringValue("listCssClass","CommonSidebarList"))));
        control.Controls.Add(new LiteralControl("</ul>"));
      }
      else
      {
				// When nothing was added, the container's controls are cleared so no empty wrapper
				// is emitted.
				control.Controls.Clear();
      }
    }
    
    #endregion

    #region base ContentFragment overrides
    
    public override string FragmentName
    {
      get 
      { 
				// A configured fragmentTitle takes precedence; the CF_WikiData_Title resource is
				// the fallback.
				return GetStringValue("fragmentTitle", ResourceManager.GetString("CF_WikiData_Title"));
      }
    }

    public override string FragmentDescription
    {
      get
      { 
        return ResourceManager.GetString("CF_WikiData_Description");
      }
    }

    

    /// <summary>
    /// The property names declared here are the keys AddContentControls reads through GetBoolValue
    /// and GetStringValue, so both sides must use the same names. Subgroups are reached by position
    /// (0 common, 1 administration, 2 syndication), so the Add order must match those indexes.
    /// Every boolean setting defaults to "false".
    /// </summary>
    public override PropertyGroup[] GetPropertyGroups()
		{
          PropertyGroup[] groups = new PropertyGroup[] {
															 new PropertyGroup("linkArea", ResourceManager.GetString("Options"), 1),
															 new PropertyGroup("linkArea", ResourceManager.GetString("Style"), 2),
														 };

      groups[0].Properties.Add(new Property("fragmentTitle", ResourceManager.GetString("CF_Title"), PropertyType.String, 0, ResourceManager.GetString("CF_WikiData_Title")));
      groups[0].PropertySubGroups.Add(new PropertySubGroup("common", ResourceManager.GetString("CF_CommonLinks"), 3));
      groups[0].PropertySubGroups[0].Properties.Add(new Property("homePage", ResourceManager.GetString("Home"), PropertyType.Bool, 0, "false"));
      groups[0].PropertySubGroups.Add(new PropertySubGroup("administration", ResourceManager.GetString("CF_AdminLink"), 4));
      groups[0].PropertySubGroups[1].Properties.Add(new Property("wikiControlPanel", ResourceManager.GetString("CF_WikiData_ControlPanel"), PropertyType.Bool, 0, "false"));
      groups[0].PropertySubGroups[1].Properties.Add(new Property("wikiControlPanelManage", ResourceManager.GetString("CF_WikiData_ControlPanelManage"), PropertyType.Bool, 0, "false"));
      groups[0].PropertySubGroups[1].Properties.Add(new Property("createWiki", ResourceManager.GetString("CF_WikiData_CreateWiki"), PropertyType.Bool, 1, "false"));
      groups[0].PropertySubGroups[1].Properties.Add(new Property("deleteWikiPage", ResourceManager.GetString("CF_WikiData_DeleteWikiPage"), PropertyType.Bool, 1, "false"));
      groups[0].PropertySubGroups[1].Properties.Add(new Property("lockWikiPage", ResourceManager.GetString("CF_WikiData_LockWikiPage"), PropertyType.Bool, 1, "false"));
      
      groups[0].PropertySubGroups.Add(new PropertySubGroup("syndication", ResourceManager.GetString("CF_SyndicationLinks"), 5));
      groups[0].PropertySubGroups[2].Properties.Add(new Property("rss", ResourceManager.GetString("CF_WikiData_Rss"), PropertyType.Bool, 0, "false"));
      groups[0].PropertySubGroups[2].Properties.Add(new Property("rssPage", ResourceManager.GetString("CF_WikiData_PageRss"), PropertyType.Bool, 1, "false"));
      groups[0].PropertySubGroups[2].Properties.Add(new Property("subscribePage", ResourceManager.GetString("CF_WikiData_PageSubscribe"), PropertyType.Bool, 1, "false"));

      Property cssClass = new Property("listCssClass", ResourceManager.GetString("CF_ListCSS"), PropertyType.String, 1, "CommonSidebarList");
      cssClass.DescriptionText = ResourceManager.GetString("CF_ListCSS_Description");
      groups[1].Properties.Add(cssClass);

      return groups;

    }

    #endregion

    #region control creation methods

    /// <summary>
    /// The button ID must equal the LockButtonId set in AddContentControls.
    /// </summary>
    protected void CreateLockButtonControls(Control control)
		{
      LinkButton lockButton = new LinkButton();
      lockButton.ID = "lockButton";
			lockButton.Text = ResourceManager.GetString("Wikis_Page_Lock");
      control.Controls.Add(lockButton);
    }

    /// <summary>
    /// The button ID must equal the UnlockButtonId set in AddContentControls.
    /// </summary>
    protected void CreateUnlockButtonControls(Control control)
		{
      LinkButton unlockButton = new LinkButton();
      unlockButton.ID = "unlockButton";
			unlockButton.Text = ResourceManager.GetString("Wikis_Page_Unlock");
      control.Controls.Add(unlockButton);
    }

    /// <summary>
    /// The on state means the user already follows the page, since IsOn comes from
    /// DoesUserFollowPage, so this template offers unfollow.
    /// </summary>
    protected void BindPageSubscribeButtonOnContent(Control control, IDataItemContainer dataItemContainer)
    {
      CommunityServer.Controls.ResourceControl buttonText = new ResourceControl();
      buttonText.ResourceName = "Wiki_Link_UnFollowPage";
      control.Controls.Add(buttonText);
    }

    /// <summary>
    /// The off state means the user does not follow the page, so this template offers follow.
    /// </summary>
    protected void BindPageSubscribeButtonOffContent(Control control, IDataItemContainer dataItemContainer)
    {
      CommunityServer.Controls.ResourceControl buttonText = new ResourceControl();
      buttonText.ResourceName = "Wiki_Link_FollowPage";
      control.Controls.Add(buttonText);
    }

    protected void BindPageSubscribeButtonProcessingContent(Control control, IDataItemContainer dataItemContainer)
    {
      Literal processingText = new Literal();
      processingText.Text = "...";
      control.Controls.Add(processingText);
    }

    

    /// <summary>
    /// Adds nothing. It fills the creator slot of the follow-toggle templates, whose binders add
    /// the content.
    /// </summary>
    protected void CreateDefaultContentControls(Control control)
    {
      return;
    }

    /// <summary>
    /// Binds nothing, because the lock and unlock buttons are fully set up by their creator
    /// methods.
    /// </summary>
    protected void BindDefaultControls(Control control, IDataItemContainer dataItemContainer)
    {
      return;
    }

    #endregion

    

    
	}
}
