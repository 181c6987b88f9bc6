using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Hubs.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Abstract base class used to render OpenId interaction for login or registration
    /// </summary>
    public abstract class OpenIdFormBase : WrappedFormBase
    {
        protected TextBox OpenIdTextBox;
        protected IText StatusText;

        #region Properties
        /// <summary>
        /// the id of the IText object the status is written to
        /// </summary>
        public virtual string StatusTextId
        {
            get { return (ViewState["StatusTextId"] as string) ?? string.Empty; }
            set { ViewState["StatusTextId"] = value; }
        }

        /// <summary>
        /// the id of the TextBox control containing the openId
        /// </summary>
        public virtual string OpenIdTextBoxId
        {
            get { return (ViewState["OpenIdTextBoxId"] as string) ?? string.Empty; }
            set { ViewState["OpenIdTextBoxId"] = value; }
        }
        #endregion
        #region Profile Fields

        /// <summary>
        /// Profile Field: Nickname
        /// </summary>
        public ProfileRequest RequestNickname
        {
            get { return (ViewState["RequestNickname"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestNickname"] = value; }
        }
        /// <summary>
        /// Profile Field: Email
        /// </summary>
        public ProfileRequest RequestEmail
        {
            get { return (ViewState["RequestEmail"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestEmail"] = value; }
        }
        /// <summary>
        /// Profile Feild: FullName
        /// </summary>
        public ProfileRequest RequestFullName
        {
            get { return (ViewState["RequestFullName"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestFullName"] = value; }
        }
        /// <summary>
        /// Profile Field: Birthdate
        /// </summary>
        public ProfileRequest RequestBirthdate
        {
            get { return (ViewState["RequestBirthday"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestBirthday"] = value; }
        }
        /// <summary>
        /// Profile Field: Gender
        /// </summary>
        public ProfileRequest RequestGender
        {
            get { return (ViewState["RequestGender"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestGender"] = value; }
        }
        /// <summary>
        /// Profile Field: Postal Code
        /// </summary>
        public ProfileRequest RequestPostalCode
        {
            get { return (ViewState["RequestPostalCode"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestPostalCode"] = value; }
        }
        /// <summary>
        /// Profile Field: Country
        /// </summary>
        public ProfileRequest RequestCountry
        {
            get { return (ViewState["RequestCountry"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestCountry"] = value; }
        }
        /// <summary>
        /// Profile Field: Language
        /// </summary>
        public ProfileRequest RequestLanguage
        {
            get { return (ViewState["RequestLanguage"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestLanguage"] = value; }
        }
        /// <summary>
        /// Profile Field: Time Zone
        /// </summary>
        public ProfileRequest RequestTimeZone
        {
            get { return (ViewState["RequestTimeZone"] as ProfileRequest?) ?? ProfileRequest.NotRequested; }
            set { ViewState["RequestTimeZone"] = value; }
        }
        #endregion

        public override bool Visible
        {
            get
            {
                // The getter forces the control to stay hidden whenever the OpenId helper is
                // disabled, whatever value was set.
                if(!helper.IsEnabled())
                    base.Visible = false;
                
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }
        

        #region Rendering

        /// <summary>
        /// Prefill the form with default values, plus hook the open id server callback event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);

            // On the first load an empty box is prefilled with a URL scheme prefix as a hint.
            if (!Page.IsPostBack)
			{
				if (OpenIdTextBox != null
					&& Globals.IsNullorEmpty(OpenIdTextBox.Text))
				{
					OpenIdTextBox.Text = "http://";
				}
			}

            try
            {
				CSContext csContext = CSContext.Current;

				// When a GET request carries openid.mode, it is the provider's callback, so the
				// login is completed here.
				if(!Page.IsPostBack && csContext.Context.Request.QueryString["openid.mode"] != null)
				{
					Uri openIdUri = helper.Complete(this.Page);
					LoggedIn(openIdUri, helper.ParseProfileFields(csContext.Context.Request.QueryString));
				}
            }
            catch (Exception ex)
            {
				// Failures are logged and shown in the status text instead of breaking the page.
				CSException csException = new CSException(CSExceptionType.OpenIdConnectionError, "Error when connecting to OpenId Server", ex);
				csException.Log();

                if (StatusText != null)
                    StatusText.Text = ex.Message;

                return;
            }
		}

        /// <summary>
        /// Event handler called once the openId server has returned a successful login.
        /// </summary>
        /// <param name="openIdUri"></param>
        protected virtual void LoggedIn(Uri openIdUri, OpenIdProfileFields fields)
        {
            if (StatusText != null)
                StatusText.Text = "Success";
        }

        protected override void AttachChildControls()
        {
            OpenIdTextBox = CSControlUtility.Instance().FindControl(this, OpenIdTextBoxId) as TextBox;
            StatusText = CSControlUtility.Instance().FindTextControl(this, StatusTextId);

            // Status text is optional, but the OpenId text box is required.
            if (OpenIdTextBox == null)
            {
                throw new InvalidOperationException("OpenIdTextBox is required for rendering the OpenIdFormBase");
            }

            helper.OpenIdError += new EventHandler<OpenIdErrorEventArgs>(helper_OpenIdError);
        }

        /// <summary>
        /// A protected helper that encaspulates logging in on the OpenId control
        /// </summary>
        protected void Login()
        {
            // Each profile field is requested as required or optional according to its level;
            // fields that were not requested are left out.
            string[] required = AssembleProfileFields(ProfileRequest.Required);
            string[] optional = AssembleProfileFields(ProfileRequest.Optional);

            helper.Login(OpenIdTextBox.Text, Page, required, optional);
        }

        /// <summary>
        /// Generates a string array defining the profile fields to request.
        /// Useful for dynamic generation of the profile fields based on other controls.
        /// </summary>
        /// <param name="level">The level of the profile field to request</param>
        /// <returns>an array of ProfileFields to request</returns>
        private string[] AssembleProfileFields(ProfileRequest level)
        {
            // The list has capacity for all nine fields, which each level returns in a fixed
            // order.
            List<string> requestedFields = new List<string>(10);
            if (RequestNickname == level)
                requestedFields.Add("nickname");

            if (RequestEmail == level)
                requestedFields.Add("email");

            if (RequestFullName == level)
                requestedFields.Add("fullname");

            if (RequestBirthdate == level)
                requestedFields.Add("dob");

            if (RequestGender == level)
                requestedFields.Add("gender");

            if (RequestPostalCode == level)
                requestedFields.Add("postcode");

            if (RequestCountry == level)
                requestedFields.Add("country");

            if (RequestLanguage == level)
                requestedFields.Add("language");

            if (RequestTimeZone == level)
                requestedFields.Add("timezone");

            return requestedFields.ToArray();
        }

        /// <summary>
        /// Normalize the text in the OpenId text box
        /// </summary>
        /// <returns></returns>
        protected string GetNormalizedOpenIdUri()
        {
            Uri openIdUri = helper.NormalizeUri(OpenIdTextBox.Text);

            // An address that cannot be normalized gives an empty string, not null.
            if (openIdUri != null)
                return openIdUri.AbsoluteUri;
            else
                return String.Empty;
        }

        #region Event Handlers
        /// <summary>
        /// Display errors when they occur in form processing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void helper_OpenIdError(object sender, OpenIdErrorEventArgs e)
        {
            if(StatusText != null)
                StatusText.Text = e.OpenIdException.Message;
        }
        #endregion

        /// <summary>
        /// This field is initialized before any member runs, so Visible and OnLoad can always use
        /// it.
        /// </summary>
        protected OpenIdHelper helper = new OpenIdHelper();

        #endregion




    }
}
