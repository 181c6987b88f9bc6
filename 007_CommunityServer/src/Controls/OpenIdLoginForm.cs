using System;
using System.Text;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{

	/// <summary>
	/// Represents a Open Id Login for that will be rendered for via the Auto Template system
	/// </summary>
	public class OpenIdLoginForm : OpenIdFormBase
	{
		/// <summary>
		/// Resolved from LoginButtonId in AttachChildControls; stays null until then.
		/// </summary>
		private IButton LoginButton;

        /// <summary>
        /// Kept as a child control so the actions persist in the control tree; the setter swaps the
        /// old instance out before adding the new one.
        /// </summary>
        private Actions _successActions;
        /// <summary>
        /// The GenericActions to execute when someone successfully logs via Open Id
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null), Browsable(false)]
        [Description("Defines the actions to take when the user is logged in successfully")]
        public virtual Actions SuccessActions
        {
            get
            {
                return _successActions;
            }
            set
            {
                // Removing the previous instance first keeps a replaced action set from staying in
                // Controls alongside the new one.
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;
                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        private Actions _failureActions;
        /// <summary>
        /// The GenericActions to execute when someone fails to login via Open Id
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DefaultValue(null), Browsable(false)]
        [Description("Defines the actions to take when the user fails to login")]
        public virtual Actions FailureActions
        {
            get
            {
                return _failureActions;
            }
            set
            {
                if (_failureActions != null)
                    Controls.Remove(_failureActions);

                _failureActions = value;
                if (_failureActions != null)
                    Controls.Add(_failureActions);
            }
        }

        /// <summary>
        /// The Login Button ID
        /// </summary>
        public virtual string LoginButtonId
        {
            // An unset id reads as an empty string, so the lookup in AttachChildControls never
            // receives null.
            get { return (string)ViewState["LoginButtonId"] ?? String.Empty; }
            set { ViewState["LoginButtonId"] = value; }
        }
		
		/// <summary>
		/// A management method that ensures all property-specific child controls are added to this control's ControlCollection,
		/// used for serialization in the server tree
		/// </summary>
		/// <remarks>
		/// Not all property-specific child controls may have been created at the time this method is called
		/// </remarks>
		protected override void AddPropertyControls()
        {
		    // Re-adds the action sets when the tree is rebuilt for serialization; either may still
		    // be null at this point.
		    if (SuccessActions != null)
                Controls.Add(SuccessActions);

		    if (FailureActions != null)
                Controls.Add(FailureActions);
			
			base.AddPropertyControls();
		}

        /// <summary>
        /// Called by the ASP.NET page framework to notify server controls that use composition-based implementation to create any child controls they contain in preparation for posting back or rendering
        /// </summary>
        protected override void AttachChildControls()
        {
            base.AttachChildControls();

            // The button is found by id inside this control's template; a missing or wrong id
            // makes rendering fail below rather than render a dead form.
            LoginButton = CSControlUtility.Instance().FindButtonControl(this, LoginButtonId);

            // Check if control isn't identified by ID
            if (LoginButton == null)
            {
                throw new InvalidOperationException("LoginButton are required controls for rendering the OpenIdLoginForm");
            }

            // Click is only wired here, so a login is started only after child controls have been
            // attached.
            LoginButton.Click += new EventHandler(LoginButton_Click);

            // Provider errors raised by the helper are routed to the status text and the failure
            // actions.
            helper.OpenIdError += helper_OpenIdError;
        }

		/// <summary>
		/// Raises the <see cref="Control.Init"/> event. This method notifies the server control that it
		/// should perform actions common to each HTTP
		/// that use the instance of the page.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/>that contains event data.
		/// </param>
		protected override void OnInit(EventArgs e)
		{
            base.OnInit(e);

            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            // A signed-in visitor never sees this form; on a login page that is an error carrying
            // the return url, elsewhere the form just hides itself.
            if (Page.Request.IsAuthenticated)
            {
                if (csContext.RewrittenUrlName.StartsWith("login"))
                {
                    throw new CSException(CSExceptionType.LoginAlreadyAuthenticated, csContext.ReturnUrl);
                }
                AutomatedVisible = false;
                return;
            }

            // Runs before any invitation lookup, so the rest of the setup only happens on the
            // connection EnsureSecureConnection allows.
            CSControlUtility.Instance().EnsureSecureConnection(Context);

            if (csContext.SiteSettings.AccountActivation == AccountActivation.Invite)
            {
                // An invitation key is only read when the site activates accounts by invitation.
                if (!Globals.IsNullorEmpty(csContext.Context.Request["InvitationKey"]))
                {
                    Guid inviteKey = Guid.Empty;
                    // A malformed key throws from the Guid constructor and is swallowed, leaving
                    // Guid.Empty so no lookup is made.
                    try { inviteKey = new Guid(csContext.Context.Request["InvitationKey"]); }
                    catch { }

                    if (inviteKey != Guid.Empty)
                        invitation = UserInvitations.GetUserInvitation(inviteKey);
                }
            }
		}

        /// <summary>
        /// Set during OnInit and accepted on a successful login in ProcessLoginRequest.
        /// </summary>
        private UserInvitation invitation = null;
        /// <summary>
        /// Called once the OpenID provider has verified the identifier; the absolute uri is the key
        /// used to find the local account.
        /// </summary>
        protected override void LoggedIn(Uri openIdUri, OpenIdProfileFields fields)
        {
            if (string.IsNullOrEmpty(openIdUri.AbsoluteUri))
            {
                if (StatusText != null)
                {
                    StatusText.Text = ResourceManager.GetString("OpenId_Login_Error");
                }
                return;
            }

            // Check to see if the openid user exists in the dataset 
            if (!OpenIds.OpenIdExists(openIdUri.AbsoluteUri))
            {
                if (StatusText != null)
                {
                    StatusText.Text = ResourceManager.GetString("Login_OpenId_NotAssociated");
                }
                return;
            }

            //Otherwise, lookup user based on OpendIdUri
            User user = OpenIds.GetOpenIdUser(openIdUri.AbsoluteUri);

            // A null user here means no login happens and no message is shown.
            if (user != null)
            {
                ProcessLoginRequest(user);
            }
        }

        /// <summary>
        /// Shows the provider's exception message and passes the exception to the failure actions.
        /// </summary>
        void helper_OpenIdError(object sender, OpenIdErrorEventArgs e)
        {
            if (StatusText != null)
            {
                StatusText.Text = e.OpenIdException.Message;
            }

            if (FailureActions != null)
            {
                FailureActions.Execute(this, e.OpenIdException);
            }
        }

        void LoginButton_Click(object sender, EventArgs e)
        {
            // An empty identifier does nothing, with no message shown.
            if (!String.IsNullOrEmpty(OpenIdTextBox.Text))
            {
                Login();
            }
        }
		
		void LoginOpenIdTextBox_OpenIdError(object sender, OpenIdErrorEventArgs e)
		{
            new CSException(CSExceptionType.UnknownError, "Exception in OpenId: " + e.OpenIdUri, e.OpenIdException);

            if (StatusText != null)
            {
                StatusText.Text = ResourceManager.GetString("Login_OpenId_Error");
            }
		}

        /// <summary>
        /// Processes a login request
        /// </summary>
        private void ProcessLoginRequest(User userToLogin)
        {
            // Login rights are checked before any cookie is written; administrators may sign in
            // even when site login is turned off.
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            //check if this user can log in
            if (!csContext.SiteSettings.AllowLogin && !userToLogin.IsAdministrator)
                throw new CSException(CSExceptionType.InvalidLogin);

            //create a FormsAuth ticket, encrypt the cookie, and attach it to the response
            HttpCookie cookie = System.Web.Security.FormsAuthentication.GetAuthCookie(userToLogin.Username, true);

            UserCookie uc = csContext.User.GetUserCookie();
            // Written through the user cookie helper with a value of 30 rather than added straight
            // to the response.
            uc.WriteCookie(cookie, 30, true);

            // The invitation is accepted for csContext.User, the user on the current request
            // context.
            if (invitation != null)
                UserInvitations.Accept(invitation, csContext.User);

            if (SuccessActions != null)
                SuccessActions.Execute(this, userToLogin);
        }

    }
	
}
