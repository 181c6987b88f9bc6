/*
 * Lets a signed-in user attach an OpenID to their account: a configured button starts the OpenID
 * login inherited from OpenIdFormBase, and the LoggedIn override stores the returned URI against
 * the current user. Child controls are found by ID in AttachChildControls, which is also where the
 * button's click handler is wired, so it must run before a click can be handled. On success the
 * OpenID cookie is cleared and the page redirects to itself. On failure a localized message goes
 * to StatusText when one exists.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using CommunityServer.Components;
using Valbeto.Glow;

namespace CommunityServer.Controls
{
    public class OpenIdAssociateUserForm : OpenIdFormBase
    {
        IButton OpenIdButton;
        TabbedPane OpenIdTabbedPane;

        /// <summary>
        /// Assigning new actions first removes the old instance from Controls and then adds the new
        /// one, so only the latest set stays in the control tree.
        /// </summary>
        private Actions _successActions = null;
        /// <summary>
        /// Defines the actions to take when the user is logged in successfully
        /// </summary>
        [
        DefaultValue(null),
        Browsable(false),
        PersistenceMode(PersistenceMode.InnerProperty),
        Description("Defines the actions to take when the user is logged in successfully")
        ]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        public virtual string AssociateUserOpenIDButtonId
        {
            get { return (string)ViewState["AssociateUserOpenIDButtonId"] ?? string.Empty; }
            set { ViewState["AssociateUserOpenIDButtonId"] = value; }

        }


        public String OpenIdTabbedPaneId
        {
            get { return (string)ViewState["OpenIdTabbedPaneId"] ?? string.Empty; }
            set { ViewState["OpenIdTabbedPaneId"] = value; }

        }
        #region WrappedContentBase implementation

        /// <summary>
        /// Called when the control should build its child controls
        /// </summary>
        protected override void AddPropertyControls()
        {
            //add the actions to the control collection
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        /// <summary>
        /// Attaches the OpenIdAssociateUserForm child controls
        /// </summary>
        protected override void AttachChildControls()
        {
            base.AttachChildControls();
            // The button is required and its absence throws below; the tabbed pane is optional and
            // is only used when found.
            OpenIdButton = CSControlUtility.Instance().FindButtonControl(this, AssociateUserOpenIDButtonId);

            OpenIdTabbedPane = CSControlUtility.Instance().FindControl(this, OpenIdTabbedPaneId) as TabbedPane;


            if (OpenIdButton == null )
                throw new InvalidOperationException("OpenIdButton are required controls for rendering the OpenIdAssociateUserForm");

            

            // When this form is hidden, the tabbed pane is hidden as well, so it does not render
            // without the form.
            if (OpenIdTabbedPane != null&&!Visible)
            {
               
                    OpenIdTabbedPane.Visible = false;
                   
               
            }
            OpenIdButton.Click += new EventHandler(OpenIdButton_Click);
        }

        #endregion

        /// <summary>
        /// Checks run in order: empty URI, then a URI already on record, then the save. Each
        /// failure sets its own message and returns without redirecting.
        /// </summary>
        protected override void LoggedIn(Uri openIdUri, OpenIdProfileFields fields)
        {
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            // don't allow open ids to be blank
            if (String.IsNullOrEmpty(openIdUri.AbsoluteUri))
            {
                if (StatusText != null)
                    StatusText.Text = ResourceManager.GetString("OpenId_Associate_Error");
                return;
            }

            // check if the open id they are trying to save already exists
            if (OpenIds.OpenIdExists(openIdUri.AbsoluteUri))
            {
                if (StatusText != null)
                    StatusText.Text = ResourceManager.GetString("OpenId_Associate_Exists");
                return;
            }

            OpenId openId = new OpenId(openIdUri.AbsoluteUri);
            openId.User = csContext.User;

            if (OpenIds.AddOpenId(openId))
            {
                helper.RemoveOpenIdCookie();
                // Request.Path carries no query string, so the page reloads without its
                // parameters. Response.Redirect also ends the current response, so nothing after
                // it runs.
                Page.Response.Redirect(Page.Request.Path);
            }
            else
            {
                if (StatusText != null)
                    StatusText.Text = ResourceManager.GetString("OpenId_Associate_Error");
            }
        }

        void OpenIdButton_Click(object sender, EventArgs e)
        {
            GetNormalizedOpenIdUri();
            Login();
        }
    }
}
