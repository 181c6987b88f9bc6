using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.Security;
using System.Web;
namespace CommunityServer.Components
{
    /// <summary>
    /// OpenIdHelper class
    /// </summary>
    public class OpenIdHelper
    {
        #region OpenId cookie

        /// <summary>
        /// OpenId cookie
        /// </summary>
        /// <value>The OpenId cookie.</value>
        public HttpCookie OpenIdCookie
        {
            // Falls back to a new, unsent cookie when the request carries none, so callers can
            // always fill Values and assign it back through the setter.
            get
            {
                HttpCookie cookie = CSContext.Current.Context.Request.Cookies.Get(OpenIdCookieName);

                if (cookie == null)
                {
                    cookie = new HttpCookie(OpenIdCookieName);
                }

                return cookie;
            }
            set
            {
                // Removing first keeps the response from carrying two cookies with the same name.
                CSContext.Current.Context.Response.Cookies.Remove(OpenIdCookieName);
                CSContext.Current.Context.Response.Cookies.Add(value);
            }
        }

        /// <summary>
        /// Kills the cookie by setting its expiration date to an hour ago.
        /// </summary>
        public void RemoveOpenIdCookie()
        {
            // The getter returns the request's cookie, which the browser never sees again until it
            // is reassigned through the setter below.
            HttpCookie openIdCookie = OpenIdCookie;
            openIdCookie.Values.Clear();
            // A past expiry makes the browser drop the cookie; clearing the values keeps the old
            // data out of that last Set-Cookie header.
            openIdCookie.Expires = DateTime.Now.AddHours(-1);
            OpenIdCookie = openIdCookie;
        }

        #endregion

        /// <summary>
        /// Any exception from the provider lookup counts as disabled, and that result is cached
        /// too, so a failing provider reads as disabled until the entry expires after half of
        /// CSCache.DayFactor.
        /// </summary>
        public bool IsEnabled()
        {
            string cacheKey = "IsOpenIdEnabled";
            bool isEnabled = false;

            if (CSCache.Get(cacheKey) != null)
            {
                isEnabled = (bool)CSCache.Get(cacheKey);
            }
            else
            {
                try
                {
                    isEnabled = (OpenIdProvider.Instance() != null);
                }
                catch (Exception)
                {

                }
                CSCache.Insert(cacheKey, isEnabled, CSCache.DayFactor / 2);
            }

            return isEnabled;
        }

        #region OpenId helpers
        /// <summary>
        /// Prefixed with the site's SettingsID so sites sharing a domain keep separate OpenId
        /// cookies.
        /// </summary>
        private string OpenIdCookieName
        {
            get
            {
                CSContext context = CSContext.Current;
                return String.Format("{0}_{1}", context.SettingsID, "OpenId");
            }
        }

        /// <summary>
        /// Uses the provider unchecked, so this is only usable when IsEnabled() is true.
        /// </summary>
        public Uri NormalizeUri(string uriStr)
        {
            return OpenIdProvider.Instance().NormalizeUri(uriStr);
        }

        /// <summary>
        /// Logs the user in via willing OpenId provider. OpenId handle (unique identifier) is their profile
        /// url or XRI ID. If successful, this function merely performs redirect thus stopping the current
        /// thread.
        /// </summary>
        /// <param name="openIdText"></param>
        /// <param name="page"></param>
        public void Login(string openIdText, Page page)
        {
            // Empty array
            string[] required = new string[0];

            // Default simple-registration fields; none are required, so the provider may return
            // any subset.
            string[] requested = new string[] { "nickname", "email", "fullname", "timezone", "language" };

            Login(openIdText, page, required, requested);
        }

        /// <summary>
        /// This is an overloaded function to request for Required/Requested profile information from the OpenIDProvider.
        /// OpenId handle (unique identifier) is their profile url or XRI ID. 
        /// If successful, this function merely performs redirect thus stopping the current
        /// thread.
        /// </summary>
        /// <param name="openIdText">Text entered by the user from a signin form. 
        /// This can be a username or an account identifier or the full URL for the identifier</param>
        /// <param name="page"></param>
        /// <param name="required">Field names that are required(e.g. nickname, email) for this site</param>
        /// <param name="requested">Field names that are requested(e.g. fullname, timezone) for this site</param>
        public void Login(string openIdText, Page page, string[] required, string[] requested)
        {
            // Null or empty input throws rather than raising OpenIdError.
            if (Globals.IsNullorEmpty(openIdText))
            {
                throw new InvalidOperationException("OpenId is null or empty");
            }

            OpenIdProvider provider = OpenIdProvider.Instance();

            // Normalized before the try block: a failure here propagates to the caller instead of
            // reaching OnOpenIdError, and the URI is needed to report later errors.
            Uri openIdUri = provider.NormalizeUri(openIdText);

            try
            {
                // On success the provider redirects and ends the current thread, so nothing after
                // this call runs.
                provider.PerformLogin(openIdText, page, required, requested);
            }
            catch (ArgumentException ex)
            {
                OnOpenIdError(openIdUri, ex);
            }
            catch (Exception ex)
            {
                OnOpenIdError(openIdUri, ex);
            }
        }

        /// <summary>
        /// Completes the user logon to this site using OpenId.
        /// </summary>
        /// <param name="page">Page completing the logon</param>
        /// <returns></returns>
        public Uri Complete(Page page)
        {
            return OpenIdProvider.Instance().CompleteConsumption(page);
        }
        #endregion OpenId helpers

        #region Events

        public event EventHandler<OpenIdEventArgs> LoggedIn;

        /// <summary>
        /// Raises the LoggedIn event and, unless it is cancelled, logs the user in.
        /// </summary>
        /// <param name="openIdUri"></param>
        /// <param name="profileFields"></param>
        protected virtual void OnLoggedIn(Uri openIdUri, OpenIdProfileFields profileFields)
        {
            // Copied to a local so a handler unsubscribing between the null check and the call
            // cannot cause a null invocation.
            EventHandler<OpenIdEventArgs> loggedIn = LoggedIn;

            OpenIdEventArgs e = new OpenIdEventArgs(openIdUri, profileFields);

            if (loggedIn != null)
            {
                loggedIn(this, e);
            }

            // if event has been cancelled, DO NOT log the user in
            if (!e.Cancel)
            {
                // The normalized OpenId URI becomes the forms-authentication user name; false
                // issues a session-only cookie rather than a persistent one.
                FormsAuthentication.RedirectFromLoginPage(openIdUri.ToString(), false);
            }
        }

        public event EventHandler<OpenIdErrorEventArgs> OpenIdError;

        /// <summary>
        /// This method is invoked internally, when there is a problem logging on using openId
        /// </summary>
        /// <param name="openIdUri"></param>
        /// <param name="exception"></param>
        protected virtual void OnOpenIdError(Uri openIdUri, Exception exception)
        {
            // Same local-copy pattern as OnLoggedIn; with no subscribers the error is dropped
            // silently.
            EventHandler<OpenIdErrorEventArgs> openIdError = OpenIdError;
            OpenIdErrorEventArgs e = new OpenIdErrorEventArgs(openIdUri, exception);

            if (openIdError != null)
            {
                openIdError(this, e);
            }
        }

        public event EventHandler OpenIdReferenceError;

        protected virtual void OnOpenIdReferenceError()
        {
            EventHandler openIdReferenceError = OpenIdReferenceError;
            EventArgs e = new EventArgs();

            if (openIdReferenceError != null)
            {
                openIdReferenceError(this, e);
            }
        }

        #endregion Events

        /// <summary>
        /// Parse profile fields in HttpRequest.QueryString collection and returns the result.
        /// </summary>
        /// <param name="queryString">Query string containing all the profile fields</param>
        /// <returns>Profile fields</returns>
        public OpenIdProfileFields ParseProfileFields(NameValueCollection queryString)
        {
            // Keys absent from the query string leave the matching field null.
            OpenIdProfileFields fields = new OpenIdProfileFields();

            fields.Nickname = queryString["openid.sreg.nickname"];
            fields.Email = queryString["openid.sreg.email"];
            fields.Fullname = queryString["openid.sreg.fullname"];
            fields.TimeZone = queryString["openid.sreg.timezone"];

            return fields;
        }
    }


    #region OpenIdErrorEventArgs class

    /// <summary>
    /// Openid error event args class.
    /// </summary>
    public class OpenIdErrorEventArgs : EventArgs
    {
        private Uri openIdUri;
        private Exception ex;

        public OpenIdErrorEventArgs(Uri openIdUri, Exception ex)
        {
            this.openIdUri = openIdUri;
            this.ex = ex;
        }

        /// <summary>
        /// Gets the open id URI.
        /// </summary>
        /// <value>The open id URI.</value>
        public Uri OpenIdUri
        {
            get
            {
                return this.openIdUri;
            }
        }

        /// <summary>
        /// Gets the open id exception.
        /// </summary>
        /// <value>The open id exception.</value>
        public Exception OpenIdException
        {
            get
            {
                return this.ex;
            }
        }
    }

    #endregion

    #region OpenIdEventArgs class

    public class OpenIdEventArgs : EventArgs
    {
        private Uri openIdUri;
        /// <summary>
        /// Defaults to false, so OnLoggedIn signs the user in unless a handler opts out.
        /// </summary>
        private bool cancel = false;
        private OpenIdProfileFields profileFields;

        public OpenIdEventArgs(Uri openIdUri, OpenIdProfileFields profileFields)
        {
            this.openIdUri = openIdUri;
            this.profileFields = profileFields;
        }

        /// <summary>
        /// Gets the open id URI.
        /// </summary>
        /// <value>The open id URI.</value>
        public Uri OpenIdUri
        {
            get
            {
                return this.openIdUri;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to cancel.
        /// </summary>
        /// <value><c>true</c> if cancel; otherwise, <c>false</c>.</value>
        public bool Cancel
        {
            get
            {
                return this.cancel;
            }
            set
            {
                this.cancel = value;
            }
        }

        /// <summary>
        /// Gets profile fields returned by OpenId.
        /// </summary>
        /// <value>The profile fields.</value>
        public OpenIdProfileFields ProfileFields
        {
            get
            {
                return this.profileFields;
            }
        }
    }

    #endregion
}
