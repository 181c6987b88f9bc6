/*
 * Web form control that locks or unlocks the current wiki page. It finds the lock and unlock
 * buttons by ID. DataBind shows only the button that matches the page's state, adds an optional
 * browser confirmation to both, and hides the whole form when there is no page or wiki or the user
 * lacks ManagePages permission. Each click checks validation, runs AccessCheck, sets IsLocked on
 * the page from DataSource, saves it through Wikis.UpdatePage and runs SuccessActions if any are
 * set.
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
    /// Control to lock and unlock a wiki page
    /// </summary>
    public class LockPageForm : WrappedFormBase
    {
        /// <summary>
        /// Either button may be absent, but AttachChildControls requires at least one.
        /// </summary>
        private IButton LockButton;
        private IButton UnlockButton;
        /// <summary>
        /// Mirrored into Controls by the SuccessActions setter.
        /// </summary>
        private Actions _successActions;

        /// <summary>
        /// Cached page whose IsLocked flag the click handlers change and save.
        /// </summary>
        private Page _wikiPage;

        #region Properties
        /// <summary>
        /// Actions performed after a successful lock/unlock
        /// </summary>
        [
        DefaultValue(null),
        Description("Defines the action to take after the form is processed successfully"),
        PersistenceMode(PersistenceMode.InnerProperty),
        Browsable(false)
        ]   
        public virtual Actions SuccessActions 
        {
            get { return _successActions; }
            // Removing the old control before adding the new one keeps a single Actions child.
            // Null removes without adding.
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
        /// The control ID for the lock button
        /// </summary>
        public string LockButtonId
        {
            get { return (ViewState["LockButtonId"] as string) ?? string.Empty; }
            set { ViewState["LockButtonId"] = value; }
        }

        /// <summary>
        /// The control ID for unlock button
        /// </summary>
        public string UnlockButtonId
        {
            get { return (ViewState["UnlockButtonId"] as string) ?? string.Empty; }
            set { ViewState["UnlockButtonId"] = value; }
        }

        /// <summary>
        /// The resource name for the confirmation message
        /// </summary>
        public string ConfirmationResourceName
        {
            // When set, this resource text is used for the confirm prompt and ConfirmationText is
            // ignored.
            get { return (ViewState["ConfirmationResourceName"] as string) ?? string.Empty; }
            set { ViewState["ConfirmationResourceName"] = value; }
        }

        /// <summary>
        /// The resource file for the confirmation message
        /// </summary>
        public string ConfirmationResourceFile
        {
            // Read only together with ConfirmationResourceName.
            get { return (ViewState["ConfirmationResourceFile"] as string) ?? string.Empty; }
            set { ViewState["ConfirmationResourceFile"] = value; }
        }

        /// <summary>
        /// The confirmation message
        /// </summary>
        public string ConfirmationText
        {
            // Used only when ConfirmationResourceName is empty. If both are empty, no onclick
            // handler is added.
            get { return (ViewState["ConfirmationText"] as string) ?? string.Empty; }
            set { ViewState["ConfirmationText"] = value; }
        }

        /// <summary>
        /// Gets or sets the data source
        /// </summary>
        public override object DataSource
        {
            get
            {
                // On first read, the context's page is used only for its ID. The form keeps the
                // page that Wikis.GetPage returns for that ID.
                if (_wikiPage == null)
                {
                    _wikiPage = WikiControlUtility.Instance().GetCurrentPage(this);

                    // If the context has no page, the cache stays null and the lookup repeats on
                    // the next read.
                    if (_wikiPage != null)
                        _wikiPage = CommunityServer.Wikis.Components.Wikis.GetPage(_wikiPage.ID);
                }

                return _wikiPage;
            }
            set
            {
                // Only Page values are accepted; null throws as well.
                if (value is Page)
                    _wikiPage = value as Page;
                else
                    throw new InvalidCastException("DataSource must be a valid Page object");
            }
        }
        #endregion

        #region Overrides
        protected override void AttachChildControls()
        {
            LockButton = WikiControlUtility.Instance().FindButtonControl(this, LockButtonId);
            UnlockButton = WikiControlUtility.Instance().FindButtonControl(this, UnlockButtonId);

            // Fails setup when neither ID names a usable button.
            if (LockButton == null && UnlockButton == null)
                throw new InvalidOperationException("LockButtonId or UnlockButtonId must be valid IButton control to render a LockPageForm");

            if (LockButton != null)
                LockButton.Click += new EventHandler(LockButton_Click);

            if (UnlockButton != null)
                UnlockButton.Click += new EventHandler(UnlockButton_Click);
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

            Page p = DataSource as Page;

            //validate the wiki is valid
            if (p == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            Wiki w = p.Wiki;
            CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            // Binding hides the form for users without ManagePages, the same permission
            // AccessCheck enforces on click.
            if ((w == null) || (!WikiPermissions.Validate(w, Permission.ManagePages, csContext.User)))
            {
                this.AutomatedVisible = false;
                return;
            }

            if (LockButton != null)
            {
                // When both buttons exist, exactly one is visible. For a locked page (IsLocked
                // true), LockButton is hidden and UnlockButton shown; an unlocked page gets the
                // reverse.
                LockButton.Visible = !p.IsLocked;

                // The prompt is JavaScript-encoded and wrapped in a confirm call. Returning false
                // from onclick cancels the button's postback when the user declines.
                if (!String.IsNullOrEmpty(ConfirmationResourceName))
                    LockButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
                else if (!String.IsNullOrEmpty(ConfirmationText))
                    LockButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
            }

            if (UnlockButton != null)
            {
                UnlockButton.Visible = p.IsLocked;

                // Both buttons get the same prompt text.
                if (!String.IsNullOrEmpty(ConfirmationResourceName))
                    UnlockButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ResourceManager.GetString(ConfirmationResourceName, ConfirmationResourceFile)) + "');";
                else if (!String.IsNullOrEmpty(ConfirmationText))
                    UnlockButton.Attributes["onclick"] = "return confirm('" + JavaScript.Encode(ConfirmationText) + "');";
            }
        }
        #endregion

        private void LockButton_Click(object sender, EventArgs e)
        {
            // Skips the lock when page validation applies and fails, or when the form's own
            // IsValid check fails.
            if ((LockButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            Page p = DataSource as Page;

            //validate the wiki is valid
            if (p == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            Wiki w = p.Wiki;
            CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            // AccessCheck runs before the flag changes, so a denied request does not reach the
            // assignment or the save.
            AccessCheck(w, csContext.User);

            // The flag is stored through UpdatePage. With no SuccessActions the handler simply
            // ends after saving.
            p.IsLocked = true;
            CommunityServer.Wikis.Components.Wikis.UpdatePage(p, false);

            //excute the success action
            if (SuccessActions != null)
                SuccessActions.Execute(this, p);
        }

        /// <summary>
        /// Same steps as LockButton_Click, with IsLocked set to false.
        /// </summary>
        private void UnlockButton_Click(object sender, EventArgs e)
        {
            if ((UnlockButton.CausesValidation && !Page.IsValid) || !IsValid())
                return;

            Page p = DataSource as Page;

            //validate the wiki is valid
            if (p == null)
            {
                this.AutomatedVisible = false;
                return;
            }

            Wiki w = p.Wiki;
            CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(Page);

            AccessCheck(w, csContext.User);

            p.IsLocked = false;
            CommunityServer.Wikis.Components.Wikis.UpdatePage(p, false);

            //excute the success action
            if (SuccessActions != null)
                SuccessActions.Execute(this, p);
        }

        /// <summary>
        /// Virtual so subclasses can change the rule. ManagePages is checked first, and anonymous
        /// users are then stopped even if that check passed. Unauthenticated web requests go to the
        /// login URL and the response is ended; other anonymous cases throw AccessDenied.
        /// </summary>
        protected virtual void AccessCheck(Wiki wiki, User user)
        {
            WikiPermissions.AccessCheck(wiki, Permission.ManagePages, user);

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
