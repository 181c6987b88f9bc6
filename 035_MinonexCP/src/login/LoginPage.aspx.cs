/*
 * Serves the login page. Page_Load clears the session, may transfer to the license agreement page
 * on a first login, and then tries a single sign-on from request values. RenderForm builds the
 * header, message summary, login box and time-zone control, and Render sets the box's language
 * just before output. The login button and single sign-on both end in _login.
 * CreateTicketAndRedirect writes an encrypted forms ticket and a language cookie, then redirects.
 * The forgot-password command runs ValidateUser, which reads the database directly and either
 * redirects to the password hint page or shows a localized error. The login field is set in
 * RenderForm and read by ValidateUser and SetLanguage.
 */
namespace Minonex.CP.login
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Microsoft.Win32;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Minonex.CP.Lib;
    using Minonex.Lib;
    using Minonex.Lib.DataBase;
    using Minonex.Lib.IO;
    using Minonex.Lib.WVH;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.FormTable;
    using Minonex.CP.ispadmin.settings;
    using Minonex.Lib.UI.Login;
    using Minonex.Lib.UI.I18N;
    using Minonex.Lib.UI.Controls;
    using Minonex.WVH;
    using License = Minonex.WVH.License;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces")]
    public partial class LoginPage : BaseWebForm
    {
        private License telvemexProductLicense;
        /// <summary>
        /// Holds the registry LicenseKey value that CheckLicenseKey reads. Null means no key was
        /// found.
        /// </summary>
        private string masterLicense;

        /// <summary>
        /// Registers two stylesheets in order: the ISP branding stylesheet, then styles.css from
        /// the skin folder returned by GetSkinConfig.
        /// </summary>
        public LoginPage()
        {
            CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
            CssFiles.Add(Globals.CssPath + "/styles/" + GetSkinConfig() + "/styles.css");
        }

        private TimeZoneControl _timezone;
        private LoginBox login;

        /// <summary>
        /// Always returns the systems default skin constant. No user or request setting is
        /// consulted.
        /// </summary>
        private String GetSkinConfig()
        {
            String skinName = Constants.SYSTEMS_DEFAULT_SKIN;
            return skinName;
        }
        private void Page_Load(object sender, EventArgs e)
        {
            // The session is cleared on every load, postbacks included. timezoneOffset is
            // therefore written afresh by the click handler or single sign-on, which run after
            // this.
            Session.Clear();
            if (Globals.HasLicensing)
            {
                try
                {
                    // IsFirstTimeLogin opens the registry key directly, so a failure there is not
                    // caught by the ThreadAbortException handler below.
                    if (IsFirstTimeLogin())
                    {
                        // Server.Transfer ends the current request by raising
                        // ThreadAbortException, which the catch below receives.
                        Server.Transfer("EULAForm.aspx", false); 
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
            }
            // Reached when no transfer took place. It logs in only if the request carries a
            // username.
            _singlesignon();
        }

        public override void RenderForm()
        {
            Html canvas = new Html();
            Table tbl_header = new Table();
            tbl_header.CssClass = "login-header";
            tbl_header.CellPadding = 0;
            tbl_header.CellSpacing = 0;
            tbl_header.Width = Unit.Percentage(100);

            TableRow row = new TableRow();
            TableCell cell;
            cell = new TableCell();
            cell.CssClass = "ulogo-login";
            LinkButton Hyper1 = new LinkButton();
            Hyper1.Attributes.Add("href", "http://www.panelvendor.example/en/panelpro/");
            Hyper1.Attributes.Add("target", "_blank");
            System.Web.UI.WebControls.Image imgHyper1 = new System.Web.UI.WebControls.Image();
            imgHyper1.Attributes.Add("src", Globals.ApplicationPath + "/brandingfiles/isp/wwp_logo.gif");
            Hyper1.Controls.Add(imgHyper1);
            cell.Controls.Add(Hyper1);
            row.Cells.Add(cell);
            cell = new TableCell();
            cell.CssClass = "ubanner-login";
            Panel cop1 = new Panel();
            cop1.CssClass = "login-copyright";
            LinkButton copyhypCop1 = new LinkButton();
            copyhypCop1.Attributes.Add("href", "http://www.panelvendor.example");
            copyhypCop1.Text = "&copy; Copyright 2007 Example Hosting Corporation. All rights reserved";
            cop1.Controls.Add(copyhypCop1);
            cell.Controls.Add(cop1);
            Panel cop = new Panel();
            cop.CssClass = "login-copyright";
            LinkButton copyhyp = new LinkButton();
            copyhyp.Attributes.Add("href", "http://www.panelvendor.example");
            copyhyp.Text = _("MSGID_999999991")
                + _("MSGID_999999992")
                + _("MSGID_999999993");
            cop.Controls.Add(copyhyp);
            cell.Controls.Add(cop);
            row.Cells.Add(cell);
            cell = new TableCell();
            cell.CssClass = "uparallels-logo";
            LinkButton Hyper = new LinkButton();
            Hyper.Attributes.Add("href", "http://www.panelvendor.example");
            Hyper.Attributes.Add("target", "_blank");
            System.Web.UI.WebControls.Image imgHyper = new System.Web.UI.WebControls.Image();
            imgHyper.Attributes.Add("src", Globals.ApplicationPath + "/brandingfiles/isp/parallels_logo.gif");
            Hyper.Controls.Add(imgHyper);
            cell.Controls.Add(Hyper);
            row.Cells.Add(cell);
            tbl_header.Rows.Add(row);
            canvas += tbl_header;
            // The login box and the message summary share this 450-pixel width so they line up in
            // the centered panel.
            Unit table_width = System.Web.UI.WebControls.Unit.Pixel(450);
            login = new Minonex.Lib.UI.Login.LoginBox(table_width);
            login.CssClass = "login-form";
            ArrayList languageList = Language.INSTANCE.LanguageList;
            // Each entry in the shared language list becomes a choice in the login box.
            foreach (string tmpLanguage in languageList)
            {
                login.LanguageList.AddItem(tmpLanguage);
            }
            // Click handles a normal login. Command routes the ForgotPassword command to
            // ValidateUser.
            login.Click += new EventHandler(LoginBoxClick);
            login.Command += new CommandEventHandler(LoginBoxCommand);
            login.Mode = FormTableMode.New;

            Panel s = new Panel();
            s.HorizontalAlign = HorizontalAlign.Center;
            s.CssClass = "login-div";

            BackendMsgSummary bel = new BackendMsgSummary(table_width);
            bel.Table.Attributes.Add("align", "center");
            bel.Table.Attributes.Add("width", "450");
            s.Controls.Add(bel);

            s.Controls.Add(login);
            canvas += s;
            // Kept in a field so LoginBoxClick can read the browser's offset on postback.
            _timezone = new TimeZoneControl();
            canvas += _timezone;
            SetHtml(canvas);
        }
        protected override void Render(HtmlTextWriter writer)
        {
            // The language is set at render time, after all event handlers, so the box shows the
            // cookie or browser language chosen by SetLanguage.
            SetLanguage();
            base.Render(writer);
        }

        public void CreateTicketAndRedirect(string username, string primaryRole, string language)
        {
            // An empty redirect URL makes the overload below send the user to the application
            // root.
            CreateTicketAndRedirect(username, primaryRole, language, "");
        }

        public void CreateTicketAndRedirect(string username, string primaryRole, string language, string redirectUrl)
        {
            // reselleradmin is stored as reseller in the ticket's user data. Any other role passes
            // through unchanged.
            if (primaryRole == "reselleradmin")
            {
                primaryRole = "reseller";
            }
            // Version 1 and not persistent, expiring 30 minutes after creation, with the role
            // carried in the user-data field. The encrypted ticket is written under the configured
            // forms cookie name.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(
                1, // version
                    username, // user name
                    DateTime.Now,             // creation
                DateTime.Now.AddMinutes(30), // Expiration
                false,            // Persistent
                    primaryRole);
            string userTicket = FormsAuthentication.Encrypt(ticket);
            HttpCookie userLoginTicket = new HttpCookie(FormsAuthentication.FormsCookieName, userTicket);
            Response.Cookies.Add(userLoginTicket);
            // code to set language 
            Response.Cookies.Add(new HttpCookie("login_language", language));
            //code to set language
            //uses direct cookie construct for security reasons.cannot use forms authentication method becoz the cookie 
            //is expected to be stateless. 
            if (redirectUrl.Equals(""))
            {
                // Passing false to Response.Redirect means the response is not ended at this call.
                Response.Redirect(Globals.ApplicationPath + "/", false);
            }
            else
            {
                Response.Redirect(redirectUrl, false);
            }
        }

        public void LoginBoxClick(object sender, EventArgs e)
        {
            LoginBox login = (LoginBox)sender;
            String username = login.Username;
            String password = login.Password;
            String language = login.Language;
            try
            {
                // A missing or non-numeric value from the time-zone control falls back to 0, so
                // the session always holds an int offset.
                Session["timezoneOffset"] = Int32.Parse(_timezone.Value);
            }
            catch (Exception)
            {
                Session["timezoneOffset"] = 0;
            }
            Login(username, password, language);

        }
        protected void Login(String username, String password, String language)
        {
            // false marks an interactive login. Single sign-on passes true.
            _login(username, password, language, false);
        }

        public void LoginBoxCommand(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "ForgotPassword":
                    // The only command handled. Any other command name is ignored.
                    ValidateUser();
                    break;
            }
        }
        /// <function>ValidateUser()</function>
        /// <returns>none</returns>
        /// <summary>this function is used to validate the user.
        /// </summary>  
        public void ValidateUser()
        {
            // The user name is taken from the login box, so RenderForm must have created login
            // before this runs.
            string strUserName = login.Username;
            string strErrorBlankText;
            Hashtable[] hashUser, hashConfigData;
            DBManager.SearchString sstr;
            string strUserDetails;
            UserData data;
            int iPasswordRetrievalAttemptThreshold = 0;
            // Queries the database named by Constants.WVHDB on this machine directly, without
            // going through the provisioning engine.
            DBManager dbconn = new DBManager(Environment.MachineName.ToString(), Constants.WVHDB);
            try
            {
                dbconn.connect();
                try
                {
                    sstr = new DBManager.SearchString("UserName", strUserName);
                    hashUser = dbconn.select("[User]", sstr);

                    // An unknown user name throws UserDoesNotExistException, which the inner catch
                    // turns into a localized message on the page.
                    if (hashUser.Length == 0)
                    {
                        throw new UserDoesNotExistException(strUserName, null);
                    }
                    // Only the first matching user row is used. Its OUID is used to look up the
                    // organization record.
                    string strOUID = hashUser[0]["OUID"].ToString();
                    sstr = new DBManager.SearchString("OUID", strOUID);
                    Hashtable[] param_hash;
                    param_hash = dbconn.select("OU", sstr);
                    // When no OU row matches, the method ends with no redirect and no message.
                    if (param_hash.Length > 0)
                    {
                        // Users of an ISP-type OU are reported as not existing, so the hint flow
                        // is never offered to them.
                        if (param_hash[0]["Type"].ToString() == "ISP")
                        {
                            throw new UserDoesNotExistException(strUserName, null);
                        }
                        // block for the check if secret hints are set
                        strUserDetails = hashUser[0]["UserDetails"].ToString();
                        data = new UserData();
                        // Empty user details, or details without a secret question, both end in
                        // SecretQuestionAnswerNotSetException.
                        if (strUserDetails.ToString() != "")
                        {
                            data = MinonexFormatter.Deserialize(strUserDetails) as UserData;
                            if ((data.SecretQuestion != null) && (data.SecretQuestion != ""))
                            {
                                // The retrieval threshold is read from the OUConfig row with OUID
                                // 1, name Settings and category None.
                                string[] strConditions = new string[] 
						        {
							        "OUID", "1",
							        "Name", "Settings",
							        "Category", "None"
						        };
						        //Gets The Organization Details
						        sstr = new DBManager.SearchString(strConditions);
                                hashConfigData = dbconn.select("[OUConfig]", sstr);

                                //Check if the config value is null or OU record does not exist
                                if (hashConfigData.Length > 0)
                                {
                                    // The stored data deserializes either to a Hashtable or to an
                                    // array of DictionaryEntry. Both forms are copied into
                                    // hashConfig so the lookup below works the same way.
                                    string strConfigValue = hashConfigData[0]["Data"].ToString();
                                    Hashtable hashConfig = new Hashtable();
                                    if (strConfigValue != null)
                                    {
                                        object obj = MinonexFormatter.Deserialize(strConfigValue);
                                        if (obj is Hashtable)
                                        {
                                            hashConfig = (Hashtable)obj;
                                        }
                                        else
                                        {
                                            DictionaryEntry[] entries = (DictionaryEntry[])obj;
                                            foreach (DictionaryEntry entry in entries)
                                            {
                                                hashConfig[entry.Key] = entry.Value;
                                            }
                                        }
                                        // A config row without the key gives a default of 5
                                        // attempts. With no config row at all, the threshold stays
                                        // 0.
                                        if (hashConfig.ContainsKey("PasswordRetrievalThreshold"))
                                        {
                                            iPasswordRetrievalAttemptThreshold =
                                                Convert.ToInt32(hashConfig["PasswordRetrievalThreshold"]);
                                        }
                                        else
                                        {
                                            iPasswordRetrievalAttemptThreshold = 5;
                                        }
                                    }
                                }

                                //Check if the everything is as it is
                                if ((iPasswordRetrievalAttemptThreshold > 0) &&
                                    (data.PasswordRetrievalAttempts >= iPasswordRetrievalAttemptThreshold))
                                {
                                    throw new
                                        PasswordRetrievalThresholdReachedException(
                                        strUserName,
                                        null);
                                }
                                // Sends the user to the hint page with the user name in the query
                                // string. Passing false lets the request finish normally.
                                Response.Redirect("ValidatePasswordHintAnswer.aspx?UserName=" + strUserName, false);
                            }
                            else
                            {
                                throw new SecretQuestionAnswerNotSetException(strUserName, null);
                            }
                        }
                        else
                        {
                            throw new SecretQuestionAnswerNotSetException(strUserName, null);
                        }

                    }
                }
                catch (UserDoesNotExistException ex)
                {
                    // Each of the three expected exceptions becomes a localized error on this
                    // page. Any other exception reaches the outer catch and is rethrown.
                    strErrorBlankText = _(Minonex.Lib.UI.I18N.Helper.
                                                      GetLocalizedMessage(ex.GetBaseException()));
                    SetErrorMessage(strErrorBlankText);
                }
                catch (SecretQuestionAnswerNotSetException ex)
                {
                    strErrorBlankText = _(Minonex.Lib.UI.I18N.Helper.
                                                      GetLocalizedMessage(ex.GetBaseException()));
                    SetErrorMessage(strErrorBlankText);
                }
                catch (PasswordRetrievalThresholdReachedException ex)
                {
                    strErrorBlankText = _(Minonex.Lib.UI.I18N.Helper.
                                                      GetLocalizedMessage(ex.GetBaseException()));
                    SetErrorMessage(strErrorBlankText);
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                // The connection is disposed whether or not an exception escapes.
                if (dbconn != null) dbconn.Dispose();
            }
        }
        //Function ResetPasswordRetrievalAttempts
        //Params: UserData - the user record whose password retrieval count is reset
        //Purpose: This function sets the retrieval attempt for a user to 0.
        private void ResetPasswordRetrievalAttempts(UserData userdata)
        {
            try
            {
                if (userdata.UserDetails != null)
                {
                    // Deserializes the stored details, sets the attempt count to 0, serializes the
                    // result back into UserDetails and saves it through the provisioning engine.
                    // Any exception becomes a localized error message instead of propagating.
                    UserData UserDetails = MinonexFormatter.Deserialize(userdata.UserDetails) as UserData;

                    UserDetails.PasswordRetrievalAttempts = 0;
                    string strSerializeData;
                    strSerializeData = MinonexFormatter.Serialize(UserDetails);
                    //(0) is added to the UserDetails to reset Password retrieval count
                    UserDetails.UserDetails = strSerializeData;
                    IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                    ((IProvEngine)conn).SetUserData(UserDetails, null);
                }
            }
            catch (Exception Ex)
            {
                string strErrorBlankText = _(Minonex.Lib.UI.I18N.Helper.
                                                         GetLocalizedMessage(Ex.GetBaseException()));
                SetErrorMessage(strErrorBlankText);
            }
        }

        /// <function>CheckIfPasswordHintDetailsSet </function>
        /// <returns>True when no secret question is set for the user</returns>
        /// <summary>This function deserializes the user details and checks whether a secret question is set.
        /// </summary>
        private bool CheckIfPasswordHintDetailsSet(UserData userdata)
        {
            bool hintsNotSet = false;
            try
            {
                // Null or empty details count as hints not set. If reading throws, the result
                // stays false and a localized error is shown.
                if ((userdata.UserDetails != null) && (userdata.UserDetails.ToString() != ""))
                {
                    UserData UserDetails = MinonexFormatter.Deserialize(userdata.UserDetails) as UserData;
                    if ((UserDetails.SecretQuestion == null) || (UserDetails.SecretQuestion.ToString() == ""))
                    {
                        hintsNotSet = true;
                    }
                }
                else
                {
                    hintsNotSet = true;
                }
            }
            catch (Exception Ex)
            {
                string strErrorBlankText = _(Minonex.Lib.UI.I18N.Helper.
                                                         GetLocalizedMessage(Ex.GetBaseException()));
                SetErrorMessage(strErrorBlankText);
            }
            return hintsNotSet;
        }

        //Function SendEndGracePeriodMail
        //Params: License - the product license whose grace period is over
        //Purpose: Send mail to the admin when grace period is over
        private void SendEndGracePeriodMail(License objLicense)
        {
            SendMail Mail = null;
            string From = "";
            string Subject = "";
            string ToEmail = "";
            string strMailBody = "";
            string strServerURL = "";
            // Every step below runs inside a try whose empty catch discards any failure, so this
            // method never throws to its caller.
            try
            {
                QuaviRa.NewLicenseManager obj = new QuaviRa.NewLicenseManager();
                // Fills objLicense with client data before its fields are used in the subject and
                // body.
                obj.GetClientData(ref objLicense);
                Microsoft.Win32.RegistryKey obRk = null;
                // The server FQDN from the registry is used both in the reactivation link and as
                // the sender's display name.
                obRk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
                strServerURL = "https://" + obRk.GetValue("ServerFQDN");
                IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
                // The mail goes to the admin user's address. An empty address means no mail is
                // sent.
                UserInfo objUser = ((IProvEngine)conn).GetAdminUserInfo(new UserKey("admin"));
                ToEmail = objUser.User.Email;
                if (!ToEmail.Equals(""))
                {
                    //mail sending is true so mail is sent.
                    From = obRk.GetValue("ServerFQDN")+"<" + ToEmail + ">";
                    Subject = string.Format("Vendor Pro Control Panel on {0} deactivated: grace period over", objLicense.IPAddress);
                    strMailBody = string.Format("Dear {0}", objUser.User.FullName);
                    strMailBody = strMailBody + Environment.NewLine + Environment.NewLine;
                    strMailBody = strMailBody + string.Format("The Vendor Pro Control Panel {0} for Windows installation on the server {1} has been deactivated because the license key was rejected by Vendor License Server for registration and the 7-day grace period has now expired.", objLicense.ProductVersion, objLicense.IPAddress);
                    strMailBody = strMailBody + Environment.NewLine + Environment.NewLine;
                    strMailBody = strMailBody + "Details of the installation are as follows:";
                    strMailBody = strMailBody + Environment.NewLine + Environment.NewLine;
                    strMailBody = strMailBody + "Server name:" + objLicense.HostName;
                    strMailBody = strMailBody + Environment.NewLine;
                    strMailBody = strMailBody + "Server IP:" + objLicense.IPAddress;
                    strMailBody = strMailBody + Environment.NewLine;
                    strMailBody = strMailBody + "Server MAC address:" + objLicense.MACAddress;
                    strMailBody = strMailBody + Environment.NewLine;
                    // When both values are present, the grace period ends GracePeriod days after
                    // the parsed activation date. For example, a GracePeriod of 7 adds seven days
                    // to it.
                    if (!objLicense.ActivationDate.ToString().Equals("") && !objLicense.GracePeriod.ToString().Equals(""))
                    {
                        strMailBody = strMailBody + string.Format("Date of registration: Not registered. Product on grace period from {0} to {1}.", objLicense.ActivationDate.ToString(), DateTime.Parse(objLicense.ActivationDate).AddDays(objLicense.GracePeriod).ToString());
                        strMailBody = strMailBody + Environment.NewLine;
                    }
                    else
                    {
                        strMailBody = strMailBody + "Date of registration:";
                        strMailBody = strMailBody + Environment.NewLine;
                    }
                    strMailBody = strMailBody + "Date of deactivation:" + objLicense.ExpiryDate;
                    strMailBody = strMailBody + Environment.NewLine + Environment.NewLine;
                    strMailBody = strMailBody + string.Format("To reactivate the product, ensure that the server can access Vendor License Server through the Internet, then go to {0}, login with administrator credentials, and register the product with a valid license key.", strServerURL);
                    // The message encoding comes from the provisioning engine and is passed to
                    // SendMail.
                    string encodingType = ((IProvEngine)conn).GetEncodingTypeForSendmail();
                    Mail = new SendMail(From, ToEmail, Subject, strMailBody, encodingType);
                    Mail.Send();
                }
            }
            catch
            {
            }
        }

        //If a user name is given in the request, log in with the password, language and time zone
        // offset taken from the request.
        private void _singlesignon()
        {
            // The HttpRequest indexer looks in the query string, form, cookies and server
            // variables, so the credentials can arrive through any of them.
            string username = Request["username"];
            if (username != null)
            {
                string password = Request["password"];

                string language = Request["language"];
                // A missing language, or one not in the shared language list, falls back to the
                // default language.
                if (language == null)
                {
                    language = Language.INSTANCE.GetDefaultLanguage();
                }
                else
                {
                    ArrayList languages = new ArrayList
                        (Language.INSTANCE.LanguageList);
                    if (!languages.Contains(language))
                    {
                        language = Language.INSTANCE.GetDefaultLanguage();
                    }
                }

                // The offset defaults to 0 and stays 0 when tzoffset is missing or not an integer.
                Session["timezoneOffset"] = 0;
                string oststring = Request["tzoffset"];
                if (oststring != null)
                {
                    try
                    {
                        Session["timezoneOffset"] = Int32.Parse(oststring);
                    }
                    catch (Exception)
                    {
                    }
                }

                // true marks this call to _login as a single sign-on.
                _login(username, password, language, true);
            }
        }


        /// <function>SetLanguage </function>
        /// <returns></returns>
        /// <summary>Sets the language for the login page</summary>
        private void SetLanguage()
        {
            string language;
            // Order of precedence: the login_language cookie written by CreateTicketAndRedirect,
            // then the first browser language mapped through GetLanguageByLocale, then the default
            // language.
            HttpCookie language_cookie = Page.Request.Cookies["login_language"];
            if (language_cookie == null)
            {
                if (Request.UserLanguages != null && Request.UserLanguages.Length > 0)
                {
                    language =
                        Language.INSTANCE.GetLanguageByLocale(Request.UserLanguages[0].ToString());
                }
                else
                {
                    language = Language.INSTANCE.GetDefaultLanguage();
                }
            }
            else
            {
                language = language_cookie.Value;
            }

            // login is assigned in RenderForm, which therefore has to run before Render calls
            // this.
            login.Language = language;
        }

        private bool CheckLicenseKey()
        {
            try
            {
                RegistryKey minonexKey = null;

                minonexKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
                // The cast throws if the value is not a string. The catch below turns that, or a
                // missing registry key, into false.
                masterLicense = (string)minonexKey.GetValue("LicenseKey");
                minonexKey.Close();
                minonexKey = null;
                // Returns true only when a LicenseKey value was found, and leaves it in
                // masterLicense.
                if (masterLicense != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }


        }

        private bool IsFirstTimeLogin()
        {
            RegistryKey minonexKey = null;

            minonexKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
            string IsFirstLogin = (string)minonexKey.GetValue("FirstLogin");
            // Only the exact string "1" counts as a first login. A missing value or any other
            // value returns false.
            if (IsFirstLogin == "1")
            {
                return true;
            }
            return false;            
        }

        protected override void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
