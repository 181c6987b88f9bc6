/*
 * Lets a visitor prove ownership of an OpenId URL while creating an account, then prefills the
 * hosting CreateUserForm with the profile the provider returns. Clicking the button builds
 * optional and required profile field lists and passes them with the typed URL to helper.Login.
 * When the provider's answer arrives as a non-postback request carrying openid.mode, OnLoad
 * completes it and LoggedIn stores the verified URI and profile in the helper's cookie, refusing
 * an OpenId that is already registered. While that cookie holds a URI, AttachChildControls refills
 * the host form on each request. Before commit a blank password gets a generated one; after commit
 * the OpenId is linked to the new user and the cookie is dropped.
 */
namespace CommunityServer.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using CommunityServer.Components;

    /// <summary>
    /// Sub form to create a user with an OpenId
    /// </summary>
    public class OpenIdCreateUserSubForm : WrappedSubFormBase
    {
        /// <summary>
        /// Shared by every step: it owns the cookie, starts and completes the OpenId exchange, and
        /// raises OpenIdError.
        /// </summary>
        OpenIdHelper helper = new OpenIdHelper();

        /// <summary>
        /// textbox containing the OpenId Claimed Id
        /// </summary>
        private TextBox OpenIdTextBox;

        /// <summary>
        /// Button to submit the OpenId Claimed Id
        /// </summary>
        private IButton OpenIdButton;
        /// <summary>
        /// Optional, unlike the text box and button; every write to it is null-checked.
        /// </summary>
        private IText StatusText;


        public string StatusTextId
        {
            get { return ViewState["StatusTextId"] as string ?? string.Empty; }
            set { ViewState["StatusTextId"] = value; }
        }

        public string OpenIdTextBoxId
        {
            get { return ViewState["OpenIdTextBoxId"] as string ?? string.Empty; }
            set { ViewState["OpenIdTextBoxId"] = value; }
        }

        public string CreateOpenIdUserButtonId
        {
            get { return ViewState["CreateOpenIdUserButtonId"] as string ?? string.Empty; }
            set { ViewState["CreateOpenIdUserButtonId"] = value; }
        }

        /// <summary>
        /// Parsed through ToString so any stored value that prints as a bool works; when unset it
        /// is false, which hides the sub form once PopulateParentForm runs.
        /// </summary>
        public bool VisibleAfterOpenIdVerified
        {
            get { return bool.Parse((ViewState["VisibleAfterOpenIdVerified"] ?? false).ToString()); }
            set { ViewState["VisibleAfterOpenIdVerified"] = value; }
        }

        /// <summary>
        /// Each Request* property places its field in the Optional list, the Required list or, with
        /// the default None, in neither.
        /// </summary>
        public ProfileRequest RequestNickname
        {
            get { return (ProfileRequest)(ViewState["RequestNickname"] ?? ProfileRequest.None); }
            set { ViewState["RequestNickname"] = value; }
        }

        public ProfileRequest RequestEmail
        {
            get { return (ProfileRequest)(ViewState["RequestEmail"] ?? ProfileRequest.None); }
            set { ViewState["RequestEmail"] = value; }
        }

        public ProfileRequest RequestFullName
        {
            get { return (ProfileRequest)(ViewState["RequestFullName"] ?? ProfileRequest.None); }
            set { ViewState["RequestFullName"] = value; }
        }

        /// <summary>
        /// The view-state key is "RequestBirthday", not the property name.
        /// </summary>
        public ProfileRequest RequestBirthdate
        {
            get { return (ProfileRequest)(ViewState["RequestBirthday"] ?? ProfileRequest.None); }
            set { ViewState["RequestBirthday"] = value; }
        }

        public ProfileRequest RequestGender
        {
            get { return (ProfileRequest)(ViewState["RequestGender"] ?? ProfileRequest.None); }
            set { ViewState["RequestGender"] = value; }
        }

        public ProfileRequest RequestPostalCode
        {
            get { return (ProfileRequest)(ViewState["RequestPostalCode"] ?? ProfileRequest.None); }
            set { ViewState["RequestPostalCode"] = value; }
        }

        public ProfileRequest RequestCountry
        {
            get { return (ProfileRequest)(ViewState["RequestCountry"] ?? ProfileRequest.None); }
            set { ViewState["RequestCountry"] = value; }
        }

        public ProfileRequest RequestLanguage
        {
            get { return (ProfileRequest)(ViewState["RequestLanguage"] ?? ProfileRequest.None); }
            set { ViewState["RequestLanguage"] = value; }
        }

        public ProfileRequest RequestTimeZone
        {
            get { return (ProfileRequest)(ViewState["RequestTimeZone"] ?? ProfileRequest.None); }
            set { ViewState["RequestTimeZone"] = value; }
        }

        /// <summary>
        /// Minutes the verified-OpenId cookie lives after LoggedIn writes it; the default is 5.
        /// </summary>
        public int CookieExpirationInMinutes
        {
            get { return (int)(ViewState["CookieExpirationInMinutes"] ?? 5); }
            set { ViewState["CookieExpirationInMinutes"] = value; }
        }

        public override bool IsEnabled()
        {
            return helper.IsEnabled();
        }

        /// <summary>
        /// While OpenId is disabled the getter forces base.Visible to false, so a true set earlier
        /// is overwritten on the next read.
        /// </summary>
        public override bool Visible
        {
            get {

                if (!IsEnabled())
                    base.Visible = false;

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        protected override void AttachChildControls()
        {

            OpenIdTextBox = CSControlUtility.Instance().FindControl(this, OpenIdTextBoxId) as TextBox;
            StatusText = CSControlUtility.Instance().FindTextControl(this, StatusTextId);
            OpenIdButton = CSControlUtility.Instance().FindButtonControl(this, CreateOpenIdUserButtonId);

            if (OpenIdTextBox == null || OpenIdButton == null)
                throw new InvalidOperationException("OpenIdTextBox and OpenIdButton are required controls for rendering the OpenId Form");

            OpenIdButton.Click += OpenIdButton_Click;

            helper.OpenIdError += helper_OpenIdError;

            // A URI already in the cookie means verification happened on an earlier request;
            // passing null makes PopulateParentForm read the profile back from the cookie, so the
            // prefill survives postbacks.
            if (this.HostForm is CreateUserForm && helper.OpenIdCookie.Values.Get("Uri") != null)
            {
                this.PopulateParentForm(null);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (Page.IsPostBack == false)
            {
                if (OpenIdTextBox != null && Globals.IsNullorEmpty(OpenIdTextBox.Text))
                {
                    OpenIdTextBox.Text = "http://";

                    if (helper.OpenIdCookie != null && !Globals.IsNullorEmpty(helper.OpenIdCookie.Values.Get("Uri")))
                    {
                        OpenIdTextBox.Text = helper.OpenIdCookie.Values.Get("Uri");

                        if (StatusText != null)
                            StatusText.Text = ResourceManager.GetString("OpenId_Verified");
                    }
                }
            }

            try
            {

                CSContext context = CSContext.Current;

                // A non-postback request carrying openid.mode is the provider returning the
                // visitor; Complete yields the claimed URI and the profile comes from the same
                // query string.
                if (Page.IsPostBack == false && context.Context.Request.QueryString["openid.mode"] != null)
                {
                    Uri openIdUri = helper.Complete(Page);
                    LoggedIn(openIdUri, helper.ParseProfileFields(context.Context.Request.QueryString));

                }

            }
            catch (Exception ex)
            {
                // A failure is shown to the visitor and logged; LoggedIn does not run, so no
                // cookie is written.
                if (StatusText != null)
                    StatusText.Text = ex.Message;

                new CSException(CSExceptionType.GenericException, "Error when connecting to OpenId Server", ex).Log();
            }
        }

        private void OpenIdButton_Click(object sender, EventArgs e)
        {
            // Clearing the old cookie first keeps an earlier verification from prefilling the form
            // while a new one is under way.
            helper.RemoveOpenIdCookie();

            string[] optionalFields = AssembleProfileFields(ProfileRequest.Optional);
            string[] requiredFields = AssembleProfileFields(ProfileRequest.Required);

            helper.Login(this.OpenIdTextBox.Text, Page, optionalFields, requiredFields);

        }

        /// <summary>
        /// helper handling a message to the user
        /// </summary>
        private void helper_OpenIdError(object sender, OpenIdErrorEventArgs e)
        {
            if (StatusText != null)
                StatusText.Text = e.OpenIdException.Message;
        }

        private void LoggedIn(Uri openIdUri, OpenIdProfileFields fields)
        {
            // An empty URI leaves the cookie untouched and only shows an error.
            if (string.IsNullOrEmpty(openIdUri.AbsoluteUri))
            {
                if (StatusText != null)
                    StatusText.Text = ResourceManager.GetString("OpenId_CreateUser_Error");

                return;
            }

            // An OpenId already linked to an account cannot create another one.
            if (OpenIds.OpenIdExists(openIdUri.AbsoluteUri))
            {
                if (StatusText != null)
                    StatusText.Text = ResourceManager.GetString("OpenId_Exists");

                return;
            }

            HttpCookie cookie = helper.OpenIdCookie;
            // Cleared first because Values.Add appends to an existing key rather than replacing
            // it, which would leave earlier values beside the new ones.
            cookie.Values.Clear();
            cookie.Values.Add("email", fields.Email);
            cookie.Values.Add("uri", openIdUri.AbsoluteUri);
            cookie.Values.Add("fullname", fields.Fullname);
            cookie.Values.Add("nickname", fields.Nickname);
            cookie.Values.Add("timezone", fields.TimeZone);
            cookie.Values.Add("language", fields.Language);
            cookie.Values.Add("country", fields.Country);
            cookie.Values.Add("postcode", fields.PostalCode);
            // With the default of 5, the cookie expires five minutes after this line runs.
            cookie.Expires = DateTime.Now.AddMinutes(this.CookieExpirationInMinutes);

            helper.OpenIdCookie = cookie;

            if (this.HostForm is CreateUserForm)
            {
                this.PopulateParentForm(fields);
            }
        }

        /// <summary>
        /// Example: with RequestNickname Optional, RequestEmail Required and the rest None, level
        /// Optional gives ["nickname"] and level Required gives ["email"]. Date of birth and gender
        /// can be requested but LoggedIn does not store them.
        /// </summary>
        private string[] AssembleProfileFields(ProfileRequest level)
        {
            List<string> fields = new List<string>(10);

            if (this.RequestNickname == level)
                fields.Add("nickname");

            if (this.RequestEmail == level)
                fields.Add("email");

            if (this.RequestFullName == level)
                fields.Add("fullname");

            if (this.RequestBirthdate == level)
                fields.Add("dob");

            if (this.RequestGender == level)
                fields.Add("gender");

            if (this.RequestPostalCode == level)
                fields.Add("postcode");

            if (this.RequestCountry == level)
                fields.Add("country");

            if (this.RequestLanguage == level)
                fields.Add("language");

            if (this.RequestTimeZone == level)
                fields.Add("timezone");

            return fields.ToArray();
        }

        /// <summary>
        /// Username and both email boxes are filled only when empty, so typed text is never
        /// overwritten; the username also needs a non-empty nickname.
        /// </summary>
        private void PopulateParentForm(OpenIdProfileFields fields)
        {
            if (fields == null)
                fields = GetFieldsFromCookie();

            if (fields == null)
                return;

            CreateUserForm f = (CreateUserForm)HostForm;

            // One generated password is given to both password boxes through their value
            // attribute, and the boxes and the password placeholder are then hidden.
            string pw = CommunityServer.Components.MemberRoleProfileProvider.Instance().Members.GeneratePassword(8, 2);
            TextBox email = CSControlUtility.Instance().FindControl(f, f.EmailAddressTextBoxId) as TextBox;
            TextBox username = CSControlUtility.Instance().FindControl(f, f.UserNameTextBoxId) as TextBox;
            TextBox email2 = CSControlUtility.Instance().FindControl(f, f.SecondEmailAddressTextBoxId) as TextBox;
            TextBox pw1 = CSControlUtility.Instance().FindControl(f, f.PasswordTextBoxId) as TextBox;
            TextBox pw2 = CSControlUtility.Instance().FindControl(f, f.SecondPasswordTextBoxId) as TextBox;
            IButton creat = CSControlUtility.Instance().FindButtonControl(f, f.CreateButtonId);
            PlaceHolder pwph = CSControlUtility.Instance().FindControl(f, f.PasswordPlaceholderId) as PlaceHolder;

            if (username != null && string.IsNullOrEmpty(username.Text) && !string.IsNullOrEmpty(fields.Nickname))
                username.Text = fields.Nickname;

            if (email != null && string.IsNullOrEmpty(email.Text))
                email.Text = fields.Email;

            if (email2 != null && string.IsNullOrEmpty(email2.Text))
                email2.Text = fields.Email;

            if (pw1 != null)
            {
                pw1.Attributes.Add("value", pw);
                pw1.Visible = false;
            }

            if (pw2 != null)
            {
                pw2.Attributes.Add("value", pw);
                pw2.Visible = false;
            }

            if (pwph != null)
                pwph.Visible = false;

            // Only a create button that starts out disabled is touched; it is enabled when the
            // username and both email boxes exist and the provider supplied both an email and a
            // nickname.
            if (creat != null && creat.Attributes["disabled"] != null)
            {
                if (email != null && email2 != null && username != null && !Globals.IsNullorEmpty(fields.Email) && !Globals.IsNullorEmpty(fields.Nickname))
                    creat.Attributes.Remove("disabled");
            }

            // Hides the sub form after verification unless VisibleAfterOpenIdVerified is set.
            this.Visible = this.VisibleAfterOpenIdVerified;

        }

        /// <summary>
        /// Rebuilds the profile from the cookie keys that LoggedIn writes; the URI itself is not
        /// part of the result.
        /// </summary>
        private OpenIdProfileFields GetFieldsFromCookie()
        {
            OpenIdProfileFields fields = new OpenIdProfileFields();

            OpenIdHelper helper = new OpenIdHelper();
            fields.Email = helper.OpenIdCookie.Values.Get("email");
            fields.Nickname = helper.OpenIdCookie.Values.Get("nickname");
            fields.TimeZone = helper.OpenIdCookie.Values.Get("timeZone");
            fields.Fullname = helper.OpenIdCookie.Values.Get("fullname");
            fields.Country = helper.OpenIdCookie.Values.Get("country");
            fields.Language = helper.OpenIdCookie.Values.Get("language");
            fields.PostalCode = helper.OpenIdCookie.Values.Get("postcode");

            return fields;
        }

        public override void ApplyChangesAfterCommit(object activeObject)
        {

            User u = activeObject as User;

            // The URI stored at verification is linked to the newly committed user; the cookie is
            // removed whether or not that happens, so a later registration starts clean.
            if (u != null && helper.OpenIdCookie.Values.Get("Uri") != null)
            {
                OpenId id = new OpenId(helper.OpenIdCookie.Values.Get("Uri"));
                id.User = u;
                OpenIds.AddOpenId(id);
            }

            helper.RemoveOpenIdCookie();

            base.ApplyChangesAfterCommit(activeObject);

        }

        public override void ApplyChangesBeforeCommit(object activeObject)
        {
            User u = activeObject as User;

            // An account made through OpenId may arrive with no password, so one is generated
            // before the user is saved.
            if (u != null && Globals.IsNullorEmpty(u.Password))
            {
                u.Password = CommunityServer.Components.MemberRoleProfileProvider.Instance().Members.GeneratePassword(8, 2);
            }

            base.ApplyChangesBeforeCommit(activeObject);
        }
    }
}
