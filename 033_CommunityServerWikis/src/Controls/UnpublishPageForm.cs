/*
 * Form that takes a wiki page out of publication instead of deleting it. It resolves the current
 * page, wires the configured delete button, and on DataBind either hides itself when no wiki is
 * found or runs the access check and adds an optional confirm prompt. A click re-validates the
 * form and repeats the access check. It then clears IsPublished, saves through Wikis.UpdatePage
 * and runs SuccessActions. AttachChildControls must have run before DataBind or a click, since
 * both use DeleteButton.
 */
using System;
using System.ComponentModel;

namespace CommunityServer.Wikis.Controls
{
using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Wikis.Components;
using CommunityServer.Controls;

    /// <summary>
    /// Form that unpublishes the current wiki page.
    /// </summary>
    public class UnpublishPageForm : WrappedFormBase
	{
        #region Properties

        [DefaultValue(null),
        Description("Defines the action to take after the form is processed successfully"),
        Browsable(false),
        System.Web.UI.PersistenceModeAttribute(System.Web.UI.PersistenceMode.InnerProperty)]
        public virtual Actions SuccessActions
        {
            get
            {
                return _successActions;
            }
            // Replaces the success-actions child control so that only the current instance is in
            // Controls.
            set
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        public string DeleteButtonId
        {
            // Unset ViewState strings read as empty, so callers can test them with IsNullOrEmpty.
            get { return (string)ViewState["DeleteButtonId"] ?? string.Empty; }
            set { ViewState["DeleteButtonId"] = value; }
        }

        public string ConfirmationResourceName
        {
            get { return (string)ViewState["ConfirmationResourceName"] ?? string.Empty; }
            set { ViewState["ConfirmationResourceName"] = value; }
        }

        public string ConfirmationResourceFile
        {
            get { return (string)ViewState["ConfirmationResourceFile"] ?? string.Empty; }
            set { ViewState["ConfirmationResourceFile"] = value; }
        }

        public string ConfirmationText
        {
            get { return (string)ViewState["ConfirmationText"] ?? string.Empty; }
            set { ViewState["ConfirmationText"] = value; }
        }

        #endregion

        #region Wired Properties

        /// <summary>
        /// Gets or sets the PostUnpublish's data source as a Page
        /// </summary>
        /// <exception cref="InvalidCastException">Cannot cast the value assigned to this property to a Page</exception>
        public override object DataSource
        {
            get
            {
                // The context page is loaded again by ID through Wikis.GetPage, and that result is
                // the object that later gets unpublished and saved.
                if (_wikiPage == null)
                {
                    _wikiPage = WikiControlUtility.Instance().GetCurrentPage(this);

                    if (_wikiPage != null)
                        _wikiPage = Wikis.GetPage(_wikiPage.ID);
                }

                return _wikiPage;
            }
            set
            {
                Page wp = value as Page;
                if (wp != null)
                    _wikiPage = wp;
                else
                    throw new InvalidCastException(@"DataSource must be a valid Page object");
            }
        }

        #endregion

        private IButton DeleteButton;
        private Actions _successActions;
        private Page _wikiPage;

        protected override void AttachChildControls()
        {
            // Fails fast when DeleteButtonId does not resolve to an IButton, so DataBind and the
            // click handler can rely on DeleteButton.
            DeleteButton = WikiControlUtility.Instance().FindButtonControl(this, DeleteButtonId);

            if (DeleteButton == null)
                throw new InvalidOperationException(@"DeleteButtonId must be a valid IButton control to render a DeletePageForm");

            DeleteButton.Click += new EventHandler(DeleteButton_Click);
        }

        protected override void AddPropertyControls()
        {
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        /// <summary>
        /// The base binds first. If no page or wiki resolves, the form is hidden and neither the
        /// access check nor the confirm prompt is applied.
        /// </summary>
        public override void DataBind()
        {
            base.DataBind();

            Page currentPage = DataSource as Page;
            Wiki wiki = (currentPage == null ? null : currentPage.Wiki) as Wiki;

            CSContext cs = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            if (wiki == null)
            {
                AutomatedVisible = false;
                return;
            }

            // access check
            AccessCheck(wiki, cs.User);


            // A resource name takes precedence over literal text. The text is JavaScript-encoded
            // because it sits inside a single-quoted confirm() call, and returning false from
            // confirm cancels the click. If neither is set, no prompt is added.
            if (!string.IsNullOrEmpty(ConfirmationResourceName))
            {
                DeleteButton.Attributes["onclick"] = @"return confirm('" + CommunityServer.Components.JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + @"');";
            }
            else if (!string.IsNullOrEmpty(ConfirmationText))
            {
                DeleteButton.Attributes["onclick"] = @"return confirm('" + CommunityServer.Components.JavaScript.Encode(ConfirmationText) + @"');";
            }
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            // Page validation counts only when the button causes validation, while the form's own
            // IsValid check always applies.
            if ((DeleteButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            Page currentPage = DataSource as Page;

            if (currentPage == null)
            {
                AutomatedVisible = false;
                return;
            }

            // The access check runs again at click time, so the postback itself is checked, not
            // only the rendered form.
            Wiki wiki = currentPage.Wiki as Wiki;

            CSContext cs = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            // access check
            AccessCheck(wiki, cs.User);

            //Unpublish the page
            currentPage.IsPublished = false;
            //Persist the changes
            Wikis.UpdatePage(currentPage, false);

            if (SuccessActions != null)
            {
                // Success actions receive the updated page and run only after UpdatePage returns.
                SuccessActions.Execute(this, currentPage);
            }
        }

        /// <summary>
        /// First requires DeleteOthersContent on the wiki. An anonymous user is then refused even
        /// if that check passes. An unauthenticated web request is redirected to the login URL and
        /// the response is ended; any other case throws AccessDenied.
        /// </summary>
        protected virtual void AccessCheck(Wiki wiki, User user)
        {
            WikiPermissions.AccessCheck(wiki, Permission.DeleteOthersContent, user);

            if (user.IsAnonymous)
            {
                CSContext cs = CSContext.Current;
                if (cs.IsWebRequest && !cs.IsAuthenticated)
                {
                    cs.Context.Response.Redirect(Globals.GetSiteUrls().Login);
                    cs.Context.Response.End();
                    return;
                }

                throw new CSException(CSExceptionType.AccessDenied);
            }
        }
    }
}
