/*
 * Lets a user create a new wiki page or edit an existing one, then saves it when the form is
 * submitted. The input controls are found by ID strings kept in view state, and
 * AttachChildControls must run before any of them is used. DataBind checks access and fills the
 * inputs on the first request only. It also builds the parent-page list from the wiki's page
 * hierarchy. On submit, PopulatePage turns the posted inputs into a Page and runs sub-forms before
 * commit. SavePage then adds or updates the page and sets the follow status, and post-commit
 * sub-forms and the success actions run only if the save succeeded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.ComponentModel;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
    /// <summary>
    /// Form control for creating and editing wiki pages.
    /// </summary>
    public class CreateEditPageForm : WrappedFormBase, IDataItemsContainer
    {
        protected Editor PageBodyEditor;
        protected TextBox PageTitleTextBox;
        protected TextBox PageKeyTextBox;
        protected IButton SubmitButton;
        protected CustomValidator CustomValidator;
        protected CheckBox SubscribeToPageCheckBox;
        protected DropDownList ParentPageDropDownList;

        private Actions _successActions;
        private Page _wikiPage;
        private Page _parentPage;
        private Wiki _wiki;

        /// <summary>
        /// Holds only the Wiki, which is resolved lazily through the Wiki property.
        /// </summary>
        public object[] DataItems
        {
            get { return new object[] { Wiki }; }
        }

        [
        Description("Defines the action to take after the form is processed successfully"),
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false),
        DefaultValue(null)
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            // Removes any earlier Actions from Controls before adding the new one, so a replaced
            // instance is no longer a child.
            set
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);
                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        /// <summary>
        /// Each of these ID properties returns an empty string when unset, and AttachChildControls
        /// passes the value to FindControl to locate the matching input.
        /// </summary>
        public string PageBodyEditorId
        {
            get { return (string)ViewState["PageBodyEditorId"] ?? string.Empty; }
            set { ViewState["PageBodyEditorId"] = value; }
        }

        public string ParentPageDropDownListId
        {
            get { return (string)ViewState["ParentPageDropDownListId"] ?? string.Empty; }
            set { ViewState["ParentPageDropDownListId"] = value; }
        }

        public string PageTitleTextBoxId
        {
            get { return (string)ViewState["PageTitleTextBoxId"] ?? string.Empty; }
            set { ViewState["PageTitleTextBoxId"] = value; }
        }

        public string PageKeyTextBoxId
        {
            get { return (string)ViewState["PageKeyTextBoxId"] ?? string.Empty; }
            set { ViewState["PageKeyTextBoxId"] = value; }
        }

        public string SubmitButtonId
        {
            get { return (string)ViewState["SubmitButtonId"] ?? string.Empty; }
            set { ViewState["SubmitButtonId"] = value; }
        }

        public string CustomValidatorId
        {
            get { return (string)ViewState["CustomValidatorId"] ?? string.Empty; }
            set { ViewState["CustomValidatorId"] = value; }
        }

        public string SubscribeToPageCheckBoxId
        {
            get { return (string)ViewState["SubscribeToPageCheckBoxId"] ?? string.Empty; }
            set { ViewState["SubscribeToPageCheckBoxId"] = value; }
        }

        /// <summary>
        /// Reads and writes the base class's InternalSubFormIds, which names the sub-forms run
        /// before and after commit.
        /// </summary>
        public string SubFormIds
        {
            get { return InternalSubFormIds; }
            set { InternalSubFormIds = value; }
        }

        public override object DataSource
        {
            get
            {
                // Gets the current page from the context and reloads it by ID. A null result is
                // not cached, so the lookup repeats on every get until a page is found.
                if (_wikiPage == null)
                {
                    _wikiPage = WikiControlUtility.Instance().GetCurrentPage(this);
                    if (_wikiPage != null)
                        _wikiPage = CommunityServer.Wikis.Components.Wikis.GetPage(_wikiPage.ID);
                }
                return _wikiPage;
            }
            set
            {
                // Only a Page is accepted; assigning null also fails the type test and throws.
                if (value is Page)
                    _wikiPage = value as Page;
                else
                    throw new InvalidCastException("DataSource must be a valid Page object");
            }
        }

        public virtual Page ParentPage
        {
            get
            {
                // Resolved from the context the first time it is read; a null result is looked up
                // again on the next read.
                if (_parentPage == null)
                {
                    _parentPage = WikiControlUtility.Instance().GetCurrentParentPage(this);
                }
                return _parentPage;
            }
            set { _parentPage = value; }
        }

        public virtual Wiki Wiki
        {
            get
            {
                // Uses the Wiki of the page being edited when there is one, otherwise the wiki in
                // the current context.
                if (_wiki == null)
                {
                    if (DataSource != null)
                    {
                        _wiki = ((Page)DataSource).Wiki;
                    }
                    else
                        _wiki = WikiControlUtility.Instance().GetCurrentWiki(this);
                }
                return _wiki;
            }
            set { _wiki = value; }
        }

        protected override void AddPropertyControls()
        {
            // Adds the success actions as a child control before the base class adds its own
            // property controls.
            if (SuccessActions != null)
                Controls.Add(SuccessActions);
            base.AddPropertyControls();
        }

        protected override void AttachChildControls()
        {
            PageBodyEditor = WikiControlUtility.Instance().FindControl(this, PageBodyEditorId) as Editor;
            PageTitleTextBox = WikiControlUtility.Instance().FindControl(this, PageTitleTextBoxId) as TextBox;
            PageKeyTextBox = WikiControlUtility.Instance().FindControl(this, PageKeyTextBoxId) as TextBox;
            CustomValidator = WikiControlUtility.Instance().FindControl(this, CustomValidatorId) as CustomValidator;
            SubmitButton = WikiControlUtility.Instance().FindButtonControl(this, SubmitButtonId);
            SubscribeToPageCheckBox = WikiControlUtility.Instance().FindControl(this, SubscribeToPageCheckBoxId) as CheckBox;
            ParentPageDropDownList = WikiControlUtility.Instance().FindControl(this, ParentPageDropDownListId) as DropDownList;

            // Only the body editor, title box and submit button are required; every other control
            // may be missing and is null-checked wherever it is used.
            if (PageBodyEditor == null || PageTitleTextBox == null || SubmitButton == null)
                throw new InvalidOperationException("PageBodyEditorId, PageTitleTextBoxId and SubmitButtonId must be valid controls to render a CreateEditWikisPageForm");

            // The click handler is wired here, so submitting has no effect unless the child
            // controls were attached first.
            SubmitButton.Click += SubmitButton_Click;
        }

        public override void DataBind()
        {
            base.DataBind();

            Page dataPage = DataSource as Page;
            Wiki dataWiki = Wiki;
            CSContext ctx = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

            // With no wiki the form is hidden and the method returns before the access check and
            // before any input is filled.
            if (dataWiki == null)
            {
                AutomatedVisible = false;
                return;
            }

            // May redirect and end the response, or throw, before any input is filled.
            AccessCheck(dataWiki, ctx.User, dataPage);

            // Inputs are filled only on the first request; on postback they keep the posted
            // values, which PopulatePage reads.
            if (!Page.IsPostBack)
            {
                if (ParentPageDropDownList != null)
                {
                    PageHierarchy pages = CommunityServer.Wikis.Components.Wikis.GetPageHierarchy(Wiki);
                    // The empty-valued "none" entry is the one PopulatePage reads as clearing the
                    // parent. If no page is added after it, the list is hidden.
                    ParentPageDropDownList.Items.Add(new ListItem(ResourceManager.GetString("Wikis_ParentPage_None"), ""));
                    foreach (PageHierarchyItem item in pages.Items)
                    {
                        PopulateParentPageDropDownList(item, "");
                    }
                    if (ParentPageDropDownList.Items.Count <= 1)
                        ParentPageDropDownList.Visible = false;
                }

                if (dataPage != null)
                {
                    PageBodyEditor.Text = dataPage.Body;

                    // The title is HTML-decoded for editing in the text box.
                    PageTitleTextBox.Text = Globals.HtmlDecode(dataPage.Title);

                    if (PageKeyTextBox != null)
                    {
                        PageKeyTextBox.Text = dataPage.PageKey;
                    }

                    if (SubscribeToPageCheckBox != null)
                    {
                        if (ctx.User.IsAnonymous)
                        {
                            SubscribeToPageCheckBox.Checked = false;
                            SubscribeToPageCheckBox.Visible = false;
                        }
                        else
                        {
                            SubscribeToPageCheckBox.Checked = CommunityServer.Wikis.Components.Wikis.DoesUserFollowPage(dataPage, ctx.User);
                        }
                    }

                    // When editing, only users with ManagePages see the parent list. The current
                    // parent is selected only if it is in the list, because the page and its
                    // subtree are left out.
                    if (ParentPageDropDownList != null && WikiPermissions.Validate(dataWiki, Permission.ManagePages, ctx.User))
                    {
                        if (dataPage.ParentPageID > 0 && ParentPageDropDownList.Items.FindByValue(dataPage.ParentPageID.ToString()) != null)
                            ParentPageDropDownList.Items.FindByValue(dataPage.ParentPageID.ToString()).Selected = true;
                    }
                    else if (ParentPageDropDownList != null)
                    {
                        ParentPageDropDownList.Visible = false;
                    }
                }
                else
                {
                    // For a new page, the title is prefilled from the PageKey query value,
                    // URL-decoded first and then HTML-decoded.
                    if (PageTitleTextBox != null && ctx.QueryString["PageKey"] != null)
                        PageTitleTextBox.Text = Globals.HtmlDecode(Globals.UrlDecodeFileComponent(ctx.QueryString["PageKey"]));

                    // Preselects the context's parent page for a new page; the list stays visible
                    // here even without ManagePages, but PopulatePage applies the choice only for
                    // users with that permission.
                    if (ParentPageDropDownList != null && ParentPage != null)
                    {
                        if (ParentPageDropDownList.Items.FindByValue(ParentPage.ID.ToString()) != null)
                            ParentPageDropDownList.Items.FindByValue(ParentPage.ID.ToString()).Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the item, then its children with one more "-" prefix per level. For example,
        /// "Home", its child "-Intro" and its grandchild "--Setup". The page being edited is
        /// skipped along with its whole subtree, so it can't be chosen as its own parent or placed
        /// under a descendant.
        /// </summary>
        private void PopulateParentPageDropDownList(PageHierarchyItem pageItem, string prependTitle)
        {
            Page currentPage = DataSource as Page;
            if (currentPage != null && currentPage.ID == pageItem.PageID)
                return;

            ParentPageDropDownList.Items.Add(new ListItem(prependTitle + Globals.HtmlDecode(pageItem.Title), pageItem.PageID.ToString()));
            if (pageItem.Children != null && pageItem.Children.Count > 0)
            {
                foreach (PageHierarchyItem childItem in pageItem.Children)
                {
                    PopulateParentPageDropDownList(childItem, prependTitle + "-");
                }
            }
        }

        private void SubmitButton_Click(object sender, EventArgs e)
        {
            // Page validators are consulted only when the button causes validation; the form's own
            // IsValid check always applies.
            if ((SubmitButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            // The returned context is not used.
            WikiControlUtility.Instance().GetCurrentCSContext(this.Page);

            Page page = PopulatePage();
            page = SavePage(page);
            // A null result means the save failed and the error was shown through the validator,
            // so sub-forms and success actions are skipped.
            if (page != null)
            {
                ExecuteSubFormsAfterCommit(page);
                if (SuccessActions != null)
                    SuccessActions.Execute(this, page);
            }
        }

        protected virtual Page SavePage(Page page)
        {
            try
            {
                // A positive ID marks an existing page to update; otherwise the page is added.
                if (page.ID > 0)
                    CommunityServer.Wikis.Components.Wikis.UpdatePage(page);
                else
                    CommunityServer.Wikis.Components.Wikis.AddPage(page);
            }
            catch (CSException ex)
            {
                // The error message is shown through the validator when one is attached; otherwise
                // the exception is rethrown.
                if (CustomValidator != null)
                {
                    CustomValidator.ErrorMessage = ex.Message;
                    CustomValidator.IsValid = false;
                }
                else
                    throw;
                return null;
            }

            // The follow or unfollow call runs only after a successful save, for the user in
            // CSContext.Current.
            if (SubscribeToPageCheckBox != null)
            {
                if (SubscribeToPageCheckBox.Checked)
                {
                    CommunityServer.Wikis.Components.Wikis.FollowPage(page, CSContext.Current.User);
                }
                else
                {
                    CommunityServer.Wikis.Components.Wikis.UnfollowPage(page, CSContext.Current.User);
                }
            }

            return page;
        }

        protected virtual Page PopulatePage()
        {
            Page page = DataSource as Page;
            User accessingUser = WikiControlUtility.Instance().GetCurrentCSContext(this.Page).User;

            // An existing page is fetched again by ID, so the posted edits are applied to that
            // copy and not to the cached DataSource object.
            if (page != null)
                page = CommunityServer.Wikis.Components.Wikis.GetPage(page.ID);
            else
            {
                // A new page is published at once and belongs to the form's Wiki. It takes the
                // context parent page, which the dropdown may override below.
                page = new Page();
                if (ParentPage != null)
                    page.ParentPage = ParentPage;
                page.IsPublished = true;
                page.Wiki = Wiki;
            }
            // Only users with ManagePages can change the parent. The empty "none" value clears it;
            // any other value is parsed as a page ID and loaded.
            if (WikiPermissions.Validate(page.Wiki, Permission.ManagePages, accessingUser))
            {
                if (ParentPageDropDownList != null && ParentPageDropDownList.SelectedValue != "")
                    page.ParentPage = CommunityServer.Wikis.Components.Wikis.GetPage(int.Parse(ParentPageDropDownList.SelectedValue));
                else if (ParentPageDropDownList != null)
                    page.ParentPage = null;
            }
            page.LastModifiedDate = DateTime.Now;
            page.Title = PageTitleTextBox.Text;
            page.User = accessingUser;
            if (PageBodyEditor != null)
                page.Body = PageBodyEditor.Text;
            if (PageKeyTextBox != null)
                page.PageKey = PageKeyTextBox.Text;
            // Set to null together with the new body, so no formatted text from the loaded page is
            // kept with it.
            page.FormattedBody = null;

            // Sub-forms see the fully populated page before it is saved.
            ExecuteSubFormsBeforeCommit(page);

            return page;
        }

        protected virtual void AccessCheck(Wiki wiki, User user, Page page)
        {
            // A positive page ID requires Edit permission; a missing or new page requires Create.
            if (page != null && page.ID > 0)
            {
                WikiPermissions.AccessCheck(wiki, Permission.Edit, user);
            }
            else
            {
                WikiPermissions.AccessCheck(wiki, Permission.Create, user);
            }

            CSContext context = CSContext.Current;
            // Anonymous users on an unauthenticated web request are redirected to the login page
            // and the response ends; anonymous users in any other case get AccessDenied.
            if (user.IsAnonymous)
            {
                if (context.IsWebRequest && !context.IsAuthenticated)
                {
                    context.Context.Response.Redirect(Globals.GetSiteUrls().Login);
                    context.Context.Response.End();
                }
                else
                {
                    throw new CSException(CSExceptionType.AccessDenied);
                }
            }

            // A locked page can be edited only with LockPages permission. Otherwise a web request
            // is redirected to the page view, or the hub view when the wiki belongs to a hub, and
            // any other caller gets AccessDenied.
            if (page != null && page.IsLocked && !WikiPermissions.Validate(wiki, Permission.LockPages, user))
            {
                if (context.IsWebRequest)
                {
                    if (page.Wiki.Hub == null)
                        context.Context.Response.Redirect(WikiUrls.Instance().View(page));
                    else
                        context.Context.Response.Redirect(WikiUrls.Instance().HubView(page));
                    context.Context.Response.End();
                    return;
                }
                throw new CSException(CSExceptionType.AccessDenied);
            }
        }
    }
}
