/*
 * Web form control that deletes the current wiki page, either alone or with its child pages,
 * depending on which configured button posts back. AttachChildControls finds the buttons by ID and
 * wires their click handlers. DataBind hides the form when there is no page or wiki or the user
 * lacks Delete permission. On click, after validation, DeletePage runs AccessCheck, calls
 * Wikis.DeletePage and then either runs SuccessActions or closes the modal page. The page comes
 * from DataSource, which falls back to the current page from the request context.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;

using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using Page = CommunityServer.Wikis.Components.Page;

namespace CommunityServer.Wikis.Controls
{
    /// <summary>
    /// Control to delete a wiki page
    /// </summary>
    public class DeletePageForm : WrappedFormBase
    {
        /// <summary>
        /// Either button may be missing, but at least one must resolve or AttachChildControls
        /// throws.
        /// </summary>
        private IButton DeleteSinglePageButton;
        private IButton DeleteWithChildrenButton;

        /// <summary>
        /// Kept as a child control; the property setter keeps Controls in step with this field.
        /// </summary>
        private Actions _successActions;

        /// <summary>
        /// Cached page, null until DataSource is read or set.
        /// </summary>
        private Page _wikiPage;

        #region Properties
        /// <summary>
        /// Actions performed after successful deletion
        /// </summary>
        [
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(null),
        Description("Defines the action to take after the form is processed successfully"),
        Browsable(false)
        ]   
        public virtual Actions SuccessActions 
        {
            get { return _successActions; }
            // Removes the previous actions control before adding the new one, so reassigning never
            // leaves two Actions children. Assigning null only removes the old one.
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
        /// Gets or sets the button id that deletes a single page
        /// </summary>
        public string DeleteSinglePageButtonId
        {
            // An unset ID reads as an empty string, not null.
            get { return (ViewState["DeleteSinglePageButtonId"] as string) ?? string.Empty; }
            set { ViewState["DeleteSinglePageButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the button id that deletes a single page with its children
        /// </summary>
        public string DeleteWithChildrenButtonId
        {
            get { return (ViewState["DeleteWithChildrenButtonId"] as string) ?? string.Empty; }
            set { ViewState["DeleteWithChildrenButtonId"] = value; }
        }

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public override object DataSource
        {
            // Resolves the page from the request context on first read. If that lookup returns
            // null, it repeats on every read.
            get 
            {
                if(_wikiPage == null)
                    _wikiPage = WikiControlUtility.Instance().GetCurrentPage(this);

                return _wikiPage;
            }
            // Only a Page is accepted. Null also fails the type test and throws, so the cache
            // cannot be cleared through this setter.
            set 
            {
                if (value is Page)
                    _wikiPage = value as Page;
                else
                    throw new InvalidCastException("DataSource must be a valid Page object");
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Throws when neither button ID resolves, so a form with no usable button fails during
        /// setup.
        /// </summary>
        protected override void AttachChildControls()
        {
            DeleteSinglePageButton = WikiControlUtility.Instance().FindButtonControl(this, DeleteSinglePageButtonId);
            DeleteWithChildrenButton = WikiControlUtility.Instance().FindButtonControl(this, DeleteWithChildrenButtonId);

            if (DeleteWithChildrenButton == null && DeleteSinglePageButton == null)
                throw new InvalidOperationException("DeleteWithChildrenButtonId or DeleteSinglePageButtonId must be a valid IButton control to render a DeletePageForm");

            if (DeleteSinglePageButton != null)
                DeleteSinglePageButton.Click += new EventHandler(DeleteSinglePageButton_Click);

            if (DeleteWithChildrenButton != null)
                DeleteWithChildrenButton.Click += new EventHandler(DeleteWithChildrenButton_Click);
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind();

            // Here Page used as a type is the wiki Page alias, while Page used as a value is the
            // hosting ASP.NET page passed to GetCurrentCSContext.
            Page p = DataSource as Page;
            Wiki w = p == null ? null : p.Wiki;
            CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            // The form is rendered only when a page and its wiki exist and the user has Delete
            // permission on the wiki. The check at click time uses Permission.DeletePages
            // instead.
            if ((w == null) || (p == null) || (!WikiPermissions.Validate(w, Permission.Delete, csContext.User)))
                this.AutomatedVisible = false;
        }
        #endregion

        private void DeleteSinglePageButton_Click(object sender, System.EventArgs e)
        {
            // Stops without deleting when the button triggers validation and the ASP.NET page is
            // invalid, or when the form's own IsValid check fails.
            if ((DeleteSinglePageButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            Page p = DataSource as Page;

            // A missing page hides the form instead of raising an error.
            if (p == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            //delete the page without deleting the child pages
            DeletePage(p, false);
        }

        private void DeleteWithChildrenButton_Click(object sender, System.EventArgs e)
        {
            if ((DeleteWithChildrenButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            Page p = DataSource as Page;

            if (p == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            //delete the page and its child pages
            DeletePage(p, true);
        }

        /// <summary>
        /// Shared by both buttons; the only difference between them is deleteChildPages.
        /// </summary>
        private void DeletePage(Page page, bool deleteChildPages)
        {
            Wiki w = page.Wiki;
            CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            //validate the user has access to delete
            AccessCheck(w, csContext.User);

            // Deletion happens only after AccessCheck returns. Without SuccessActions, the modal
            // hosting the form is closed instead.
            CommunityServer.Wikis.Components.Wikis.DeletePage(page, deleteChildPages);

            //execute the successActions now
            if (SuccessActions != null)
                SuccessActions.Execute(this, page);
            else
                Modal.ClosePage(Page);
        }

        /// <summary>
        /// Virtual so a subclass can change the rule. The DeletePages check runs first. Anonymous
        /// users are then turned away even when it passes: an unauthenticated web request is
        /// redirected to the login URL and the response is ended, and any other anonymous case
        /// throws AccessDenied.
        /// </summary>
        protected virtual void AccessCheck(Wiki wiki, User user)
        {
            WikiPermissions.AccessCheck(wiki, Permission.DeletePages, user);

            if (user.IsAnonymous)
            {
                CSContext csContext = CSContext.Current;
                if (csContext.IsWebRequest && !csContext.IsAuthenticated)
                {
                    csContext.Context.Response.Redirect(Globals.GetSiteUrls().Login);
                    csContext.Context.Response.End();
                }
                else throw new CSException(CSExceptionType.AccessDenied);
            }
        }
    }
}
