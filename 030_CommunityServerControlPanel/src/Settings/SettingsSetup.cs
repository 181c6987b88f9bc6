/*
 * Lets an administrator edit site-wide settings. On the first load, Bind copies the current
 * SiteSettings into text boxes, yes/no lists and activity-message checkboxes. On Save,
 * SaveButton_Click calls the overridable SaveSettings to write the controls back, then updates
 * each application's enabled and public-only flags, which it finds by control id. SaveSettings
 * sets the SMTP and email-throttle validators itself and persists the settings only when the page
 * is valid. After a valid save, the URL and navigation caches are cleared. The EULA option is
 * bound and saved only when branding is off or the license is local.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.ControlPanel.Controls;
using CommunityServer.Configuration;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;
using static Valbeto.Registration.Licensing;



namespace CommunityServer.ControlPanel.Settings {
    public class SettingsSetup : BaseSettingsPage {
        protected TextBox SiteName;
        protected TextBox SiteDescription;
        protected TextBox SearchMetaDescription;
        protected TextBox GenericHeader;
        protected TextBox GoogleAnalytics;
        protected TextBox SearchMetaKeywords;
        protected TextBox Copyright;
        protected YesNoRadioButtonList EnableRobotsMetaTags;
        protected YesNoRadioButtonList EnableAds;
        protected YesNoRadioButtonList EnableSectionLocalization;
        protected YesNoRadioButtonList DisplayEula;
        /// <summary>
        /// Container for the EULA choice. Bind shows or hides it by the licensing test.
        /// </summary>
        protected System.Web.UI.Control DisplayEulaArea;
        protected YesNoRadioButtonList EnableActivityLogging;
        protected YesNoRadioButtonList EnableConversations;
        protected YesNoRadioButtonList EnableUserToUserEmail;
        protected TextBox SiteUrl;
        protected TextBox TermsOfServiceUrl;
        protected YesNoRadioButtonList ForumsDisabled;
        protected YesNoRadioButtonList BlogsDisabled;
        protected YesNoRadioButtonList GalleriesDisabled;
        protected YesNoRadioButtonList WikisDisabled;
        protected YesNoRadioButtonList BlogRollerDisabled;
        protected YesNoRadioButtonList BlogsPublicMode;
        protected YesNoRadioButtonList GalleriesPublicMode;
        protected YesNoRadioButtonList FileGalleriesPublicMode;
        protected TextBox AdminEmailAddress;
        protected TimezoneDropDownList Timezone;
        protected DateFormatDropDownList DateFormat;
        protected TimeFormatDropDownList TimeFormat;
        protected YesNoRadioButtonList EnableEmail;
        protected YesNoRadioButtonList EnableMailGateway;
        protected YesNoRadioButtonList SmtpServerUsingSsl;
        /// <summary>
        /// Two fields declared together: NTLM use, and whether the SMTP server requires a login.
        /// </summary>
        protected YesNoRadioButtonList SmtpServerUsingNtlm, SmtpServerRequiredLogin;
        protected TextBox SmtpServer;
        protected TextBox EmailEncoding;
        protected TextBox EmailSubjectEncoding;
        protected TextBox SmtpServerUserName;
        protected TextBox SmtpServerPassword;
        protected TextBox EmailThrottle;
        protected TextBox SmtpPortNumber;
        protected TextBox MGSecurityCode;
        protected TextBox MGEmailDomain;
        /// <summary>
        /// Shown only when the named package is installed. Bind still selects the from-address type
        /// either way.
        /// </summary>
        protected System.Web.UI.Control FromAddressArea;
        protected DropDownList FromAddressType;
        /// <summary>
        /// Their IsValid values are set in SaveSettings from the login-required choice and the
        /// throttle text, not only by their markup rules.
        /// </summary>
        protected RequiredFieldValidator SmtpServerUserNameValidator;
        protected RequiredFieldValidator SmtpServerPasswordValidator;
        protected RequiredFieldValidator EmailThrottleValidator;
        protected CheckBox ActivityLoggingAll, ActivityLoggingNewUser,
            ActivityLoggingNewProfileAnnouncement, ActivityLoggingNewProfileComment, ActivityLoggingNewUserAvatar,
            ActivityLoggingNewUserFile, ActivityLoggingNewUserFolder, ActivityLoggingNewFriendship, ActivityLoggingNewBlog,
            ActivityLoggingNewBlogPost, ActivityLoggingNewBlogComment, ActivityLoggingNewForum,
            ActivityLoggingNewForumThread, ActivityLoggingNewForumPost, ActivityLoggingNewMediaGallery,
            ActivityLoggingNewMediaGalleryPost, ActivityLoggingNewMediaGalleryComment, ActivityLoggingNewGroup,
            ActivityLoggingNewGroupMember, ActivityLoggingNewGroupPage, ActivityLoggingNewWikiPage,
            ActivityLoggingUpdatedWikiPage, ActivityLoggingNewWikiComment, ActivityLoggingThirdPartyMessageType,
            ActivityLoggingStatusMessage;


        protected StatusMessage Status;
        protected ResourceButton SaveButton;


        #region Web Form Designer generated code

        /// <summary>
        /// With client script off, the two credential validators never block submission in the
        /// browser. Their outcome is decided on the server in SaveSettings, depending on
        /// SmtpServerRequiredLogin.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            SaveButton.Click += new EventHandler(SaveButton_Click);
            Load += new EventHandler(Page_Load);
            SmtpServerUserNameValidator.EnableClientScript = false;
            SmtpServerPasswordValidator.EnableClientScript = false;
            base.OnInit(e);
        }

		#endregion
        #region Event Handlers
        private void Page_Load(object sender, EventArgs e) {
            JavaScript.RegisterRefresh(this);

            // Binding only on the first load keeps a postback's submitted values from being
            // overwritten by the stored ones before SaveButton_Click reads them.
            if (!Page.IsPostBack) {
                Bind();
            }

        }
        #endregion

        #region From BasePage
        protected void Bind() {
            SiteSettings settings = CSContext.Current.SiteSettings;
            // Hidden until a save sets a success or failure message.
            Status.Visible = false;

            SaveButton.Text = ResourceManager.GetString("Save");
            // The client function EnableForSubmit runs when the button is clicked, before the form
            // posts.
            SaveButton.Attributes["onclick"] = "EnableForSubmit();";

            SiteName.Text = settings.SiteName;
            SiteDescription.Text = settings.SiteDescription;
            // We use RawAdditionalHeader in the edit field because it will match what the user has entered.
            // If they imported a site, the raw additional header might have code in it that may get rendered
            // unexpectedly on the search results page.
            SearchMetaDescription.Text = Formatter.RemoveHtml(settings.SearchMetaDescription);
            SearchMetaKeywords.Text = Formatter.RemoveHtml(settings.SearchMetaKeywords);
            Copyright.Text = settings.Copyright;
            GenericHeader.Text = settings.RawAdditionalHeader;
            GoogleAnalytics.Text = settings.GoogleAnalytics;
            EnableRobotsMetaTags.SelectedValue = settings.EnableRobotsMetaTags;
            SiteUrl.Text = settings.SiteUrl;
            TermsOfServiceUrl.Text = settings.TermsOfServiceUrl;
            EnableSectionLocalization.SelectedValue = settings.EnableSectionLocalization;
            EnableActivityLogging.SelectedValue = settings.EnableActivityLogging;
            EnableConversations.SelectedValue = settings.EnableConversations;
            EnableUserToUserEmail.SelectedValue = settings.EnableUserToUserEmail;

            ActivityLoggingNewUser.Checked = settings.EnableActivityMessageNewUser;
            ActivityLoggingNewProfileAnnouncement.Checked = settings.EnableActivityMessageNewProfileAnnouncement;
            ActivityLoggingNewProfileComment.Checked = settings.EnableActivityMessageNewProfileComment;
            ActivityLoggingNewUserAvatar.Checked = settings.EnableActivityMessageNewUserAvatar;
            ActivityLoggingNewUserFile.Checked = settings.EnableActivityMessageNewUserFile;
            ActivityLoggingNewUserFolder.Checked = settings.EnableActivityMessageNewUserFolder;
            ActivityLoggingNewFriendship.Checked = settings.EnableActivityMessageNewFriendship;
            ActivityLoggingNewBlog.Checked = settings.EnableActivityMessageNewBlog;
            ActivityLoggingNewBlogPost.Checked = settings.EnableActivityMessageNewBlogPost;
            ActivityLoggingNewBlogComment.Checked = settings.EnableActivityMessageNewBlogComment;
            ActivityLoggingNewForum.Checked = settings.EnableActivityMessageNewForum;
            ActivityLoggingNewForumThread.Checked = settings.EnableActivityMessageNewForumThread;
            ActivityLoggingNewForumPost.Checked = settings.EnableActivityMessageNewForumPost;
            ActivityLoggingNewMediaGallery.Checked = settings.EnableActivityMessageNewMediaGallery;
            ActivityLoggingNewMediaGalleryPost.Checked = settings.EnableActivityMessageNewMediaGalleryPost;
            ActivityLoggingNewMediaGalleryComment.Checked = settings.EnableActivityMessageNewMediaGalleryComment;
            ActivityLoggingNewGroup.Checked = settings.EnableActivityMessageNewGroup;
            ActivityLoggingNewGroupMember.Checked = settings.EnableActivityMessageNewGroupMember;
            ActivityLoggingNewGroupPage.Checked = settings.EnableActivityMessageNewGroupPage;
            ActivityLoggingNewWikiPage.Checked = settings.EnableActivityMessageNewWikiPage;
            ActivityLoggingUpdatedWikiPage.Checked = settings.EnableActivityMessageUpdatedWikiPage;
            ActivityLoggingNewWikiComment.Checked = settings.EnableActivityMessageNewWikiPageComment;
            ActivityLoggingThirdPartyMessageType.Checked = settings.EnableActivityMessageThirdPartyMessageType;
            ActivityLoggingStatusMessage.Checked = settings.EnableActivityMessageStatus;

            // The same test guards saving in SaveSettings. When the area is hidden, the stored
            // EnableEula value is neither shown nor changed.
            if (!Valbeto.Registration.Licensing.CommunityServer.DisplayBranding || Valbeto.Registration.Licensing.CommunityServer.IsLocal) {
                DisplayEulaArea.Visible = true;
                DisplayEula.SelectedValue = settings.EnableEula;
            }
            else {
                DisplayEulaArea.Visible = false;
            }

            // Use the Applications array to bind all application enabled radio buttons
            ApplicationSet apps = ApplicationSet.Applications;
            // For each non-null application, a control is looked up in the save button's parent by
            // the application type's name, and another by that name plus "PublicMode". For a type
            // named X, the ids are "X" and "XPublicMode". Missing controls are skipped.
            foreach (CSApplicationData app in apps) {
                if (app != null) {
                    YesNoRadioButtonList enabledRBL
                        = SaveButton.Parent.FindControl(app.ApplicationType.ToString()) as YesNoRadioButtonList;
                    if (enabledRBL != null) {
                        enabledRBL.SelectedValue = app.Enabled;
                    }

                    YesNoRadioButtonList aggPublicOnlyRBL
                        = SaveButton.Parent.FindControl(app.ApplicationType.ToString() + "PublicMode") as YesNoRadioButtonList;
                    // The public-only setting exists only on applications that implement
                    // ILegacyApplication.
                    ILegacyApplication app2 = app as ILegacyApplication;
                    if (aggPublicOnlyRBL != null && app2 != null) {
                        aggPublicOnlyRBL.SelectedValue = app2.AggPublicOnly;
                    }
                }
            }

            // Site Administration
            AdminEmailAddress.Text = settings.AdminEmailAddress;
            Timezone.SelectedValue = settings.TimezoneOffset.ToString();
            // Selects the stored date format only if the list has it. Otherwise the list keeps its
            // default selection.
            if (DateFormat.Items.FindByValue(settings.DateFormat) != null) {
                System.Web.UI.WebControls.ListItem li = DateFormat.Items.FindByValue(settings.DateFormat);
                DateFormat.SelectedIndex = DateFormat.Items.IndexOf(li);
            }
            TimeFormat.SelectedValue = settings.TimeFormat;
            EnableEmail.SelectedValue = settings.EnableEmail;
            EnableMailGateway.SelectedValue = settings.EnableMailGateway;
            SmtpServer.Text = settings.SmtpServer;
            MGSecurityCode.Text = settings.MailGatewaySecurityCode;
            MGEmailDomain.Text = settings.MailGatewayEmailDomain;
            EmailEncoding.Text = settings.EmailEncoding;
            EmailSubjectEncoding.Text = settings.EmailSubjectEncoding;
            SmtpServerUsingSsl.SelectedValue = settings.SmtpServerUserSsl;
            SmtpServerUsingNtlm.SelectedValue = settings.SmtpServerUsingNtlm;
            SmtpServerRequiredLogin.SelectedValue = settings.SmtpServerRequiredLogin;
            SmtpServerUserName.Text = settings.SmtpServerUserName;
            SmtpServerPassword.Text = settings.SmtpServerPassword;
            SmtpPortNumber.Text = settings.SmtpPortNumber;
            // The numeric throttle is shown as text, and SaveSettings parses it back.
            EmailThrottle.Text = settings.EmailThrottle.ToString();

            FromAddressArea.Visible = PackagesConfiguration.IsPackageInstalled("Evolution");
            // List item values are enum names, so the stored type's ToString picks the matching
            // item.
            FromAddressType.Items.FindByValue(settings.FromAdressType.ToString()).Selected = true;
        }

        private void SaveButton_Click(object sender, EventArgs e) {
            // The context's settings object is changed in place by SaveSettings, whether or not it
            // is then persisted.
            SiteSettings settings = CSContext.Current.SiteSettings;

            // Saves values from the generic controls on this page
            SaveSettings(settings);

            // Use the Applications array to save all application enabled radio buttons
            ApplicationSet apps = ApplicationSet.Applications;
            // Application enabled and public-only flags are applied here, outside the Page.IsValid
            // check below, so they are set even when the save reports failure.
            foreach (CSApplicationData app in apps) {
                if (app != null) {
                    YesNoRadioButtonList enabledRBL
                        = SaveButton.Parent.FindControl(app.ApplicationType.ToString()) as YesNoRadioButtonList;
                    if (enabledRBL != null) {
                        app.SetEnabledStatus(enabledRBL.SelectedValue);
                    }

                    YesNoRadioButtonList aggPublicOnlyRBL
                        = SaveButton.Parent.FindControl(app.ApplicationType.ToString() + "PublicMode") as YesNoRadioButtonList;
                    ILegacyApplication app2 = app as ILegacyApplication;
                    if (aggPublicOnlyRBL != null && app2 != null) {
                        app2.SetAggPublicOnly(aggPublicOnlyRBL.SelectedValue);
                        // Choosing public-only also calls SetSectionIsPublic with the application
                        // type's numeric value, the Everyone role id and false.
                        if (aggPublicOnlyRBL.SelectedValue) {
                            CommonDataProvider.Instance().SetSectionIsPublic((int)app.ApplicationType, Roles.GetRole(Roles.Everyone).RoleID, false);
                        }
                    }
                }
            }

            // Validity includes the validators set inside SaveSettings, so a missing SMTP
            // credential or a bad throttle lands in the failure branch.
            if (Page.IsValid) {
                // force a saving of the redirects collection so that updated aspx page properties get persisted
                SiteUrls.ForceRefresh();
                // Clears every cache entry matching the "MainNavigationUrls-" pattern, along with
                // the navigation cache.
                CSCache.RemoveByPattern("MainNavigationUrls-");
                Navigation.ExpireCache();
                // Drops the menu cached in the current request's items, so this response rebuilds
                // it from the new settings.
                Context.Items.Remove("CommunityServer.ControlPanel.Controls.NavigationMenu");

                Status.Success = true;
                Status.ResourceName = "Admin_SiteSettings_StatusSuccess";
                DataBind();
            }
            else {
                Status.Success = false;
                Status.ResourceName = "Admin_SiteSettings_StatusFailed";
            }
            // The status is shown after both outcomes.
            Status.Visible = true;
        }

        /// <summary>
        /// Virtual, so a derived page can add fields. Every control value is copied onto settings
        /// before validation, and SiteSettingsManager.Save is the only step gated on validity.
        /// </summary>
        protected virtual void SaveSettings(SiteSettings settings) {
            // Brand
            settings.SiteName = SiteName.Text;
            settings.SiteDescription = SiteDescription.Text;
            settings.SearchMetaDescription = SearchMetaDescription.Text;
            settings.SearchMetaKeywords = SearchMetaKeywords.Text;
            settings.Copyright = Copyright.Text;
            settings.RawAdditionalHeader = GenericHeader.Text;
            settings.GoogleAnalytics = GoogleAnalytics.Text;
            settings.EnableRobotsMetaTags = EnableRobotsMetaTags.SelectedValue;
            settings.SiteUrl = SiteUrl.Text;
            settings.TermsOfServiceUrl = TermsOfServiceUrl.Text;
            settings.EnableSectionLocalization = EnableSectionLocalization.SelectedValue;
            settings.EnableActivityLogging = EnableActivityLogging.SelectedValue;
            settings.EnableConversations = EnableConversations.SelectedValue;
            settings.EnableUserToUserEmail = EnableUserToUserEmail.SelectedValue;
            // Same licensing test as in Bind, so a hidden EULA choice never overwrites the stored
            // one.
            if (!Valbeto.Registration.Licensing.CommunityServer.DisplayBranding || Valbeto.Registration.Licensing.CommunityServer.IsLocal) {
                settings.EnableEula = DisplayEula.SelectedValue;
            }

            if (!settings.SiteUrl.StartsWith("http"))
                settings.SiteUrl = "http://" + settings.SiteUrl;

            // Site Settings
            settings.AdminEmailAddress = AdminEmailAddress.Text;
            // The list values are integer offsets, so int.Parse expects the selected value to be
            // numeric.
            settings.TimezoneOffset = int.Parse(Timezone.SelectedValue);
            settings.DateFormat = DateFormat.SelectedValue;
            settings.TimeFormat = TimeFormat.SelectedValue;
            settings.EnableEmail = EnableEmail.SelectedValue;
            settings.EnableMailGateway = EnableMailGateway.SelectedValue;
            settings.MailGatewaySecurityCode = MGSecurityCode.Text;
            settings.MailGatewayEmailDomain = MGEmailDomain.Text;
            settings.SmtpServer = SmtpServer.Text;
            settings.EmailEncoding = EmailEncoding.Text;
            settings.EmailSubjectEncoding = EmailSubjectEncoding.Text;
            settings.SmtpServerUserSsl = SmtpServerUsingSsl.SelectedValue;
            settings.SmtpServerUsingNtlm = SmtpServerUsingNtlm.SelectedValue;
            settings.SmtpServerRequiredLogin = SmtpServerRequiredLogin.SelectedValue;
            settings.SmtpServerUserName = SmtpServerUserName.Text;
            settings.SmtpServerPassword = SmtpServerPassword.Text;
            // Port text is trimmed but kept as a string. No numeric check is made here.
            settings.SmtpPortNumber = SmtpPortNumber.Text.Trim();
            // Enum.Parse needs the selected value to be a FromAddressType name, as the list items
            // are.
            settings.FromAdressType = (FromAddressType)Enum.Parse(typeof(FromAddressType), FromAddressType.SelectedValue);

            settings.EnableActivityMessageNewUser = ActivityLoggingNewUser.Checked;
            settings.EnableActivityMessageNewProfileAnnouncement = ActivityLoggingNewProfileAnnouncement.Checked;
            settings.EnableActivityMessageNewProfileComment = ActivityLoggingNewProfileComment.Checked;
            settings.EnableActivityMessageNewUserAvatar = ActivityLoggingNewUserAvatar.Checked;
            settings.EnableActivityMessageNewUserFile = ActivityLoggingNewUserFile.Checked;
            settings.EnableActivityMessageNewUserFolder = ActivityLoggingNewUserFolder.Checked;
            settings.EnableActivityMessageNewFriendship = ActivityLoggingNewFriendship.Checked;
            settings.EnableActivityMessageNewBlog = ActivityLoggingNewBlog.Checked;
            settings.EnableActivityMessageNewBlogPost= ActivityLoggingNewBlogPost.Checked;
            settings.EnableActivityMessageNewBlogComment=ActivityLoggingNewBlogComment.Checked;
            settings.EnableActivityMessageNewForum= ActivityLoggingNewForum.Checked;
            settings.EnableActivityMessageNewForumThread=ActivityLoggingNewForumThread.Checked;
            settings.EnableActivityMessageNewForumPost=ActivityLoggingNewForumPost.Checked;
            settings.EnableActivityMessageNewMediaGallery = ActivityLoggingNewMediaGallery.Checked;
            settings.EnableActivityMessageNewMediaGalleryPost =ActivityLoggingNewMediaGalleryPost.Checked;
            settings.EnableActivityMessageNewMediaGalleryComment=ActivityLoggingNewMediaGalleryComment.Checked;
            settings.EnableActivityMessageNewGroup=ActivityLoggingNewGroup.Checked;
            settings.EnableActivityMessageNewGroupMember =ActivityLoggingNewGroupMember.Checked;
            settings.EnableActivityMessageNewGroupPage=ActivityLoggingNewGroupPage.Checked;
            settings.EnableActivityMessageNewWikiPage=ActivityLoggingNewWikiPage.Checked;
            settings.EnableActivityMessageUpdatedWikiPage=ActivityLoggingUpdatedWikiPage.Checked;
            settings.EnableActivityMessageNewWikiPageComment = ActivityLoggingNewWikiComment.Checked;
            settings.EnableActivityMessageThirdPartyMessageType = ActivityLoggingThirdPartyMessageType.Checked;
            settings.EnableActivityMessageStatus = ActivityLoggingStatusMessage.Checked;


            // Credentials are required only when login is required, and whitespace-only text
            // counts as empty. For example, a user name of "  " fails.
            if (settings.SmtpServerRequiredLogin) {
                SmtpServerUserNameValidator.IsValid = (settings.SmtpServerUserName.Trim() != string.Empty);
                SmtpServerPasswordValidator.IsValid = (settings.SmtpServerPassword.Trim() != string.Empty);
            } else {
                SmtpServerUserNameValidator.IsValid = true;
                SmtpServerPasswordValidator.IsValid = true;
            }

            try {
                // The parsed value is assigned before the range check. For example, "-2" is stored
                // on the object and then marks the validator invalid, so the save is skipped. "-1"
                // and larger values pass.
                settings.EmailThrottle = Int32.Parse(EmailThrottle.Text);
                if (Int32.Parse(EmailThrottle.Text) < (-1)) {
                    EmailThrottleValidator.IsValid = false;
                }
            } catch { EmailThrottleValidator.IsValid = false; }

            // Persisting waits for every validator on the page, including the ones set just above.
            if (Page.IsValid) {
                SiteSettingsManager.Save(settings);
            }
        }

        #endregion


    }
}
