using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.WebServices.Serialization.Common;
using CommunityServer.WebServices.Serialization.Site;

namespace CommunityServer.WebServices.Services.Site
{
	/// <summary>
	///		WebServices service layer class for the settings resource.
	/// </summary>
	public class Settings
	{

		#region Constructors

		// We only want static references to this class, no instances, thus the private constructor
		private Settings()
		{ }

		#endregion


		#region Settings Public Methods

		/// <summary>
		///		Helper method that creates and returns a <see cref="SettingsSerialized"/> instance
		///		that represents the default/uninitialized state.
		/// </summary>
		/// <returns>An uninitialized <see cref="SettingsSerialized"/> instance.</returns>
		public static SettingsSerialized GetSettings()
		{
			// The nested sections are created empty here so that callers can set their members
			// without null checks. All other values stay at their defaults, which means null for
			// the nullable members.
			var settingsSerialized = new SettingsSerialized
			{
				EnabledApplications = new EnabledApplicationSettingsSerialized(),
				Contact = new ContactSettingsSerialized(),
				Email = new EmailSettingsSerialized()
			};
			// A separate new instance is returned on every call, so callers may change it freely.
			return settingsSerialized;
		}

		/// <summary>
		///		Helper method that creates a <see cref="SettingsSerialized"/> representing the current
		///		<see cref="SiteSettings"/> instance.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> instance to serialize.</param>
		/// <returns>
		///		A <see cref="SettingsSerialized"/> instance that represents the supplied
		///		<paramref name="csSettings"/> instance.
		/// </returns>
		public static SettingsSerialized GetSettings(SiteSettings csSettings)
		{
			// A fresh object is passed in, so every field is filled from csSettings.
			SettingsSerialized settingsSerialized = GetSettings(csSettings, new SettingsSerialized());
			return settingsSerialized;
		}

		/// <summary>
		/// The supplied settingsSerialized is filled in and returned, not copied. Every field
		/// listed here is overwritten, so values set earlier by the caller are lost. Reading
		/// CSContext.Current means this needs a current site context.
		/// </summary>
		public static SettingsSerialized GetSettings(SiteSettings csSettings, SettingsSerialized settingsSerialized)
		{
			// GLOBAL SETTINGS

			// Site name - db: siteconfiguration.swrBlogName
			settingsSerialized.Name = csSettings.ApplicationName;

			// Settings endpoint
			var serviceUrls = new ServiceUrls(CSContext.Current.FullSiteUrl);
			// The endpoint is built from the current request's site URL, not from
			// csSettings.SiteUrl, so it follows the host the caller used.
			settingsSerialized.Endpoint = serviceUrls.SiteSettingsUrl();


			// GENERAL SETTINGS

			// Site name - db: siteconfiguration.BlogName
			settingsSerialized.SiteName = csSettings.SiteName;

			// Site description - db: siteconfiguration.BlogDescription
			settingsSerialized.SiteDescription = csSettings.SiteDescription;

			// Enable display site description - db: siteconfiguration.EnableBlogDescription
			settingsSerialized.EnableDisplaySiteDescription = csSettings.EnableSiteDescription;

			// Time zone offset - db: siteconfiguration.timeoffset
			settingsSerialized.TimeZone = csSettings.TimezoneOffset;

			// Date format - db: siteconfiguration.DateFormat
			settingsSerialized.DateFormat = csSettings.DateFormat;

			// Time format - db: siteconfiguration.TimeFormat
			settingsSerialized.TimeFormat = csSettings.TimeFormat;

			// Enable display current time - db: siteconfiguration.EnableCurrentTime
			settingsSerialized.EnableDisplayCurrentTime = csSettings.EnableCurrentTime;

			// Enable Who Is Online - db: siteconfiguration.EnableWhoIsOnline
			settingsSerialized.EnableWhoIsOnline = csSettings.EnableWhoIsOnline;

			// EnableStatistics Display - db: siteconfiguration.EnableStatisticsDisplay
			settingsSerialized.EnableDisplaySiteStatistics = csSettings.EnableSiteStatistics;

			// Default Site Url - db: siteconfiguration.DefaultSiteUrl
			settingsSerialized.DefaultSiteUrl = csSettings.SiteUrl;

			// Terms of Service Url - db: siteconfiguration.TermOfServiceUrl
			settingsSerialized.TermsOfServiceUrl = csSettings.TermsOfServiceUrl;

			// Enable Section Localization - db: siteconfiguration.EnableSectionLocalization
			settingsSerialized.EnableContentLanguageFilters = csSettings.EnableSectionLocalization;

			// Enable End-user license - db: siteconfiguration.EnableEULA
			settingsSerialized.EnableDisplayEulaGraphic = csSettings.EnableEula;

			// Raw headers - db: siteconfiguration.RawHeader
			settingsSerialized.RawHeader = csSettings.RawAdditionalHeader;

			// Enable Secure Syndication - db: siteconfiguration.SecureRSS
			settingsSerialized.EnableSecureSyndication = csSettings.EnableSecureSyndication;

			// Enable Show RSS button in search results - db: siteconfiguration.EnableRssSearch
			settingsSerialized.EnableRssSearch = csSettings.EnableRssSearch;


			// READING & POSTING

			// Enable anonymous posting - db: siteconfiguration.EnableAnonymousPosts
			settingsSerialized.EnableAnonymousPosting = csSettings.EnableAnonymousUserPosting;

			// Enable post censorship - db: siteconfiguration.EnableCensorship
			settingsSerialized.EnablePostCensorship = csSettings.EnableCensorship;

			// Enable emoticons - db: siteconfiguration.EnableEmoticons
			settingsSerialized.EnableEmoticons = csSettings.EnableEmoticons;

			// Section rating - db: siteconfiguration.RatingsDisplayMode
			settingsSerialized.SectionRatingType = (SectionRatingType)csSettings.SectionRatingType;

			// Performance of posting activity by user - db: siteconfiguration.EnableUserDisplayMode
			settingsSerialized.UserPostingPerformance = (UserActivityDisplayMode)csSettings.PostingActivityDisplay;

			// Display user rank as picture - db: siteconfiguration.DisplayUserRankAsPicture
			settingsSerialized.EnableDisplayUserRankAsPicture = csSettings.DisplayUserRankAsPicture;

			// Search results per page - db: siteconfiguration.SearchPostsPerPage 
			settingsSerialized.SearchResultsPerPage = csSettings.SearchPostsPerPage;

			// Number of top posters to display - db: siteconfiguration.MaxTopPostersToDisplay 
			settingsSerialized.NumberOfTopPosters = csSettings.MaxTopPostersToDisplay;

			// Enable poster IP address tracking - db: siteconfiguration.EnableTrackPostsByIP 
			settingsSerialized.EnablePosterIPAddressTracking = csSettings.EnableTrackPostsByIP;

			// Enable display poster IP address to public
			settingsSerialized.EnableDisplayPosterIPAddressToPublic = csSettings.DisplayPostIP;

			// Enable display poster IP address to admins only - db: siteconfiguration.displayPostIPAdminsModeratorsOnly 
			settingsSerialized.EnableDisplayPosterIPAddressToModerators = csSettings.DisplayPostIPAdminsModeratorsOnly;


			// APPLICATIONS

			settingsSerialized.EnabledApplications = GetEnabledApplicationSettings(csSettings);


			// CONFIGURATION

			// Contact info
			settingsSerialized.Contact = GetContactSettings(csSettings);

			// Email
			settingsSerialized.Email = GetEmailSettings(csSettings);

			// The same instance that was passed in is returned, which allows calls to be chained.
			return settingsSerialized;
		}

		/// <summary>
		///		Large task of consuming all of the fields in the incoming <see cref="SettingsSerialized"/>
		///		instance and assigning them to their respective fields in the passed in 
		///		<see cref="SiteSettings"/> instance.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> instance to populate.</param>
		/// <param name="settingsSerialized">The <see cref="SettingsSerialized"/> instance to use as data.</param>
		/// <returns>The populated <see cref="SiteSettings"/> instance.</returns>
		public static SiteSettings PopulateSiteSettingsFromSettings(SiteSettings csSettings, SettingsSerialized settingsSerialized)
		{

			// SETTINGS > GENERAL

			// General Settings

			// Site name
			if (settingsSerialized.SiteName != null) csSettings.SiteName = settingsSerialized.SiteName;

			// Site description
			if (settingsSerialized.SiteDescription != null) csSettings.SiteDescription = settingsSerialized.SiteDescription;

			// Enable site description display
			if (settingsSerialized.EnableDisplaySiteDescription != null) csSettings.EnableSiteDescription = (bool)settingsSerialized.EnableDisplaySiteDescription;

			// Time zone offset
			if (settingsSerialized.TimeZone != null) csSettings.TimezoneOffset = (int)settingsSerialized.TimeZone;

			// Date format
			if (settingsSerialized.DateFormat != null) csSettings.DateFormat = settingsSerialized.DateFormat;

			// Time format
			if (settingsSerialized.TimeFormat != null) csSettings.TimeFormat = settingsSerialized.TimeFormat;

			// Enable display current time
			if (settingsSerialized.EnableDisplayCurrentTime != null) csSettings.EnableCurrentTime = (bool)settingsSerialized.EnableDisplayCurrentTime;

			// Enable Who is Online
			if (settingsSerialized.EnableWhoIsOnline != null) csSettings.EnableWhoIsOnline = (bool)settingsSerialized.EnableWhoIsOnline;

			// Enable display site statistics
			if (settingsSerialized.EnableDisplaySiteStatistics != null) csSettings.EnableSiteStatistics = (bool)settingsSerialized.EnableDisplaySiteStatistics;

			// Default Site Url
			if (settingsSerialized.DefaultSiteUrl != null) csSettings.SiteUrl = settingsSerialized.DefaultSiteUrl;

			// Terms of Service Url
			if (settingsSerialized.TermsOfServiceUrl != null) csSettings.TermsOfServiceUrl = settingsSerialized.TermsOfServiceUrl;

			// Enable content language filters
			if (settingsSerialized.EnableContentLanguageFilters != null) csSettings.EnableSectionLocalization = (bool)settingsSerialized.EnableContentLanguageFilters;

			// Enable display EULA graphic
			if (settingsSerialized.EnableDisplayEulaGraphic != null) csSettings.EnableEula = (bool)settingsSerialized.EnableDisplayEulaGraphic;

			// Site raw HTML header content
			if (settingsSerialized.RawHeader != null) csSettings.RawAdditionalHeader = settingsSerialized.RawHeader;

			// Enable secure syndication
			if (settingsSerialized.EnableSecureSyndication != null) csSettings.EnableSecureSyndication = (bool)settingsSerialized.EnableSecureSyndication;

			// Enable RSS search results icon 
			if (settingsSerialized.EnableRssSearch != null) csSettings.EnableRssSearch = (bool)settingsSerialized.EnableRssSearch;


			// SETTINGS > READING & POSTING

			// Enable anonymous posting
			if (settingsSerialized.EnableAnonymousPosting != null) csSettings.EnableAnonymousUserPosting = (bool)settingsSerialized.EnableAnonymousPosting;

			// Enable post censorship
			if (settingsSerialized.EnablePostCensorship != null) csSettings.EnableCensorship = (bool)settingsSerialized.EnablePostCensorship;

			// Enable emoticons
			if (settingsSerialized.EnableEmoticons != null) csSettings.EnableEmoticons = (bool)settingsSerialized.EnableEmoticons;

			// Enable section ratings
			if (settingsSerialized.SectionRatingType != null) csSettings.SectionRatingType = (SectionRatingType)settingsSerialized.SectionRatingType;

			// Performance of posting activity by user
			if (settingsSerialized.UserPostingPerformance != null) csSettings.PostingActivityDisplay = (UserActivityDisplayMode)settingsSerialized.UserPostingPerformance;

			// Display user rank as picture
			if (settingsSerialized.EnableDisplayUserRankAsPicture != null) csSettings.DisplayUserRankAsPicture = (bool)settingsSerialized.EnableDisplayUserRankAsPicture;

			// Search results per page
			if (settingsSerialized.SearchResultsPerPage != null) csSettings.SearchPostsPerPage = (int)settingsSerialized.SearchResultsPerPage;

			// Number of top posters to display
			if (settingsSerialized.NumberOfTopPosters != null) csSettings.MaxTopPostersToDisplay = (int)settingsSerialized.NumberOfTopPosters;

			// Enable poster IP address tracking
			if (settingsSerialized.EnablePosterIPAddressTracking != null) csSettings.EnableTrackPostsByIP = (bool)settingsSerialized.EnablePosterIPAddressTracking;

			// Enable display poster IP address to public
			if (settingsSerialized.EnableDisplayPosterIPAddressToPublic != null) csSettings.DisplayPostIP = (bool)settingsSerialized.EnableDisplayPosterIPAddressToPublic;

			// Enable display poster IP address to admins and moderators only
			if (settingsSerialized.EnableDisplayPosterIPAddressToModerators != null) csSettings.DisplayPostIPAdminsModeratorsOnly = (bool)settingsSerialized.EnableDisplayPosterIPAddressToModerators;


			// SETTINGS > APPLICATIONS

			if (settingsSerialized.EnabledApplications != null)
			{
				// Each sub-section is applied only when the caller supplied it. A missing section
				// keeps every related site setting as it was, rather than resetting it.
				csSettings = PopulateSettingsFromEnabledApplicationSettings(csSettings, settingsSerialized.EnabledApplications);
			}


			// SETTINGS > CONFIGURATION

			// Contact
			if (settingsSerialized.Contact != null)
			{
				// The contact values supplied in this section are copied onto csSettings,
				// overwriting the fields they replace.
				csSettings = PopulateSettingsFromContactSettings(csSettings, settingsSerialized.Contact);
			}

			// Email
			if (settingsSerialized.Email != null)
			{
				// SMTP credentials and the mail gateway code are overwritten only when they are
				// supplied. An empty string is still a value and will clear the stored one.
				csSettings = PopulateSettingsFromEmailSettings(csSettings, settingsSerialized.Email);
			}

			// Only values that are not null are copied, so a partial update leaves every other
			// setting as it was. Nothing is saved here; the caller must save csSettings.
			return csSettings;
		}

		/// <summary>
		///		Helper method retuning a <see cref="EnabledApplicationSettingsSerialized"/> instance
		///		representing the data in the passed in <see cref="SiteSettings"/> instance.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> containing the data.</param>
		public static EnabledApplicationSettingsSerialized GetEnabledApplicationSettings(SiteSettings csSettings)
		{
			// Flags start out unset. Any of the three application types missing from
			// ApplicationSet is therefore reported as null rather than false. If a type appears
			// more than once, the last entry wins.
			var serializedApplications = new EnabledApplicationSettingsSerialized();

			// Enable applications
			var applications = ApplicationSet.Applications;
			foreach (CSApplicationData application in applications)
			{
				// Application types other than forums, blogs and media galleries are not reported.
				switch (application.ApplicationType)
				{
					case ApplicationType.Forum:
						serializedApplications.EnableForums = application.Enabled;
						break;
					case ApplicationType.Weblog:
						serializedApplications.EnableBlogs = application.Enabled;
						break;
					case ApplicationType.MediaGallery:
						serializedApplications.EnableMediaGalleries = application.Enabled;
						break;
				}
			}

			// A new instance is returned on every call.
			return serializedApplications;
		}

		/// <summary>
		///		Helper method that receives a <see cref="SiteSettings"/> instance and populates
		///		the enabled applications property values using the data in the incoming 
		///		<paramref name="settingsSerialized"/> parameter.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> instance being operated on.</param>
		/// <param name="settingsSerialized">The data instance containing the data.</param>
		/// <returns>The populated <see cref="SiteSettings"/> instance.</returns>
		public static SiteSettings PopulateSettingsFromEnabledApplicationSettings(SiteSettings csSettings, EnabledApplicationSettingsSerialized settingsSerialized)
		{
			// Only applications listed in ApplicationSet.Applications can be switched. A flag for
			// a type that is not listed is silently ignored, and other application types fall
			// through the switch untouched.
			var applications = ApplicationSet.Applications;
			foreach (CSApplicationData application in applications)
			{
				switch (application.ApplicationType)
				{
					case ApplicationType.Forum:
						// HasValue rather than the flag itself decides whether to act, so false
						// disables the application and null leaves it as it is.
						if (settingsSerialized.EnableForums.HasValue)
						{
							// Unlike the other fields, this changes the application object itself
							// rather than csSettings. The returned csSettings is therefore
							// unchanged by this method, and saving csSettings alone may not keep
							// the new enabled state.
							application.SetEnabledStatus((bool)settingsSerialized.EnableForums);
						}
						break;
					case ApplicationType.Weblog:
						if (settingsSerialized.EnableBlogs.HasValue)
						{
							application.SetEnabledStatus((bool)settingsSerialized.EnableBlogs);
						}
						break;
					case ApplicationType.MediaGallery:
						if (settingsSerialized.EnableMediaGalleries.HasValue)
						{
							application.SetEnabledStatus((bool)settingsSerialized.EnableMediaGalleries);
						}
						break;
				}
			}

			// The same instance is returned only so this call matches the other populate helpers.
			return csSettings;
		}

		/// <summary>
		///		Helper method retuning a <see cref="EmailSettingsSerialized"/> instance representing 
		///		the data in the passed in <see cref="SiteSettings"/> instance.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> containing the data.</param>
		/// <returns>
		///		Returns a <see cref="EmailSettingsSerialized"/> instance with the data from the
		///		passed in <see cref="SiteSettings"/> instance.
		/// </returns>
		public static EmailSettingsSerialized GetEmailSettings(SiteSettings csSettings)
		{
			// Values are copied as they are stored, including the SMTP password. Anyone who
			// receives this object can read the credentials.
			var serializedSettings = new EmailSettingsSerialized
			{
				EnableEmail = csSettings.EnableEmail,
				EmailEncoding = csSettings.EmailEncoding,
				EmailSubjectEncoding = csSettings.EmailSubjectEncoding,
				EmailThrottle = csSettings.EmailThrottle,
				SmtpServer = csSettings.SmtpServer,
				EnableSmtpOverSsl = csSettings.SmtpServerUserSsl,
				EnableSmtpUseWindowsAuthentication = csSettings.SmtpServerUsingNtlm,
				EnableSmtpAuthentication = csSettings.SmtpServerRequiredLogin,
				SmtpUsername = csSettings.SmtpServerUserName,
				SmtpPassword = csSettings.SmtpServerPassword
			};

			// SMTP port
			int smtpPortNumber;
			// A missing, blank or non-numeric stored port falls back to 25, so callers always
			// receive a number. The stored value itself is left untouched, so reading never
			// repairs it.
			if (!int.TryParse(csSettings.SmtpPortNumber, out smtpPortNumber))
			{
				smtpPortNumber = 25;
			}
			serializedSettings.SmtpPortNumber = smtpPortNumber;

			// Mail Gateway
			serializedSettings.EnableMailGateway = csSettings.EnableMailGateway;
			// The gateway security code is exposed under the name MailGatewayRemoteAccessCode, and
			// the populate method maps it back the same way.
			serializedSettings.MailGatewayRemoteAccessCode = csSettings.MailGatewaySecurityCode;
			serializedSettings.MailGatewayEmailDomain = csSettings.MailGatewayEmailDomain;

			// A new instance is returned on every call.
			return serializedSettings;
		}

		/// <summary>
		///		Helper method that receives a <see cref="SiteSettings"/> instance and populates
		///		the Mail settings property values using the data in the incoming 
		///		<paramref name="settingsSerialized"/> parameter.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> instance being operated on.</param>
		/// <param name="settingsSerialized">The data instance containing the data.</param>
		/// <returns>The populated <see cref="SiteSettings"/> instance.</returns>
		public static SiteSettings PopulateSettingsFromEmailSettings(SiteSettings csSettings, EmailSettingsSerialized settingsSerialized)
		{
			// Each email field is applied only when it is not null. Boolean and int fields are
			// unwrapped from their nullable types, so a missing value never becomes false or 0.
			if (settingsSerialized.EnableEmail != null) csSettings.EnableEmail = (bool)settingsSerialized.EnableEmail;
			if (settingsSerialized.EmailEncoding != null) csSettings.EmailEncoding = settingsSerialized.EmailEncoding;
			if (settingsSerialized.EmailSubjectEncoding != null) csSettings.EmailSubjectEncoding = settingsSerialized.EmailSubjectEncoding;
			if (settingsSerialized.EmailThrottle != null) csSettings.EmailThrottle = (int)settingsSerialized.EmailThrottle;
			if (settingsSerialized.SmtpServer != null) csSettings.SmtpServer = settingsSerialized.SmtpServer;
			if (settingsSerialized.EnableSmtpOverSsl != null) csSettings.SmtpServerUserSsl = (bool)settingsSerialized.EnableSmtpOverSsl;
			if (settingsSerialized.EnableSmtpUseWindowsAuthentication != null) csSettings.SmtpServerUsingNtlm = (bool)settingsSerialized.EnableSmtpUseWindowsAuthentication;
			if (settingsSerialized.EnableSmtpAuthentication != null) csSettings.SmtpServerRequiredLogin = (bool)settingsSerialized.EnableSmtpAuthentication;
			if (settingsSerialized.SmtpUsername != null) csSettings.SmtpServerUserName = settingsSerialized.SmtpUsername;
			if (settingsSerialized.SmtpPassword != null) csSettings.SmtpServerPassword = settingsSerialized.SmtpPassword;
			// The port travels as an int but is stored as text, so 587 is saved as "587". Only a
			// supplied value is written, and a value outside the valid port range is stored as
			// given.
			if (settingsSerialized.SmtpPortNumber != null) csSettings.SmtpPortNumber = settingsSerialized.SmtpPortNumber.ToString();
			if (settingsSerialized.EnableMailGateway != null) csSettings.EnableMailGateway = (bool)settingsSerialized.EnableMailGateway;
			if (settingsSerialized.MailGatewayRemoteAccessCode != null) csSettings.MailGatewaySecurityCode = settingsSerialized.MailGatewayRemoteAccessCode;
			if (settingsSerialized.MailGatewayEmailDomain != null) csSettings.MailGatewayEmailDomain = settingsSerialized.MailGatewayEmailDomain; 

			// Nothing is saved here; the caller must save csSettings.
			return csSettings;
		}

		/// <summary>
		///		Helper method retuning a <see cref="ContactSettingsSerialized"/> instance representing 
		///		the data in the passed in <see cref="SiteSettings"/> instance.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> containing the data.</param>
		/// <returns>
		///		Returns a <see cref="ContactSettingsSerialized"/> instance with the data from the
		///		passed in <see cref="SiteSettings"/> instance.
		/// </returns>
		public static ContactSettingsSerialized GetContactSettings(SiteSettings csSettings)
		{
			// The contact fields are renamed on the way out: CompanyName becomes ContactName and
			// CompanyContactUs becomes ContactEmailAddress. PopulateSettingsFromContactSettings
			// reverses this mapping.
			var settingsSerialized = new ContactSettingsSerialized
			{
				AdminEmailAddress = csSettings.AdminEmailAddress,
				ContactName = csSettings.CompanyName,
				ContactEmailAddress = csSettings.CompanyContactUs,
				ContactAddress = csSettings.CompanyAddress,
				ContactFaxNumber = csSettings.CompanyFaxNumber
			};
			// A new instance is returned on every call.
			return settingsSerialized;
		}

		/// <summary>
		///		Helper method that receives a <see cref="SiteSettings"/> instance and populates
		///		the contact property values using the data in the incoming 
		///		<paramref name="settingsSerialized"/> parameter.
		/// </summary>
		/// <param name="csSettings">The <see cref="SiteSettings"/> instance being operated on.</param>
		/// <param name="settingsSerialized">The data instance containing the data.</param>
		/// <returns>The populated <see cref="SiteSettings"/> instance.</returns>
		public static SiteSettings PopulateSettingsFromContactSettings(SiteSettings csSettings, ContactSettingsSerialized settingsSerialized)
		{
			// Only non-null values overwrite the stored ones, so an empty string clears a field
			// while null leaves it unchanged.
			if (settingsSerialized.AdminEmailAddress != null) csSettings.AdminEmailAddress = settingsSerialized.AdminEmailAddress;
			if (settingsSerialized.ContactName != null) csSettings.CompanyName = settingsSerialized.ContactName;
			if (settingsSerialized.ContactEmailAddress != null) csSettings.CompanyContactUs = settingsSerialized.ContactEmailAddress;
			if (settingsSerialized.ContactAddress != null) csSettings.CompanyAddress = settingsSerialized.ContactAddress;
			if (settingsSerialized.ContactFaxNumber != null) csSettings.CompanyFaxNumber = settingsSerialized.ContactFaxNumber;
			// Nothing is saved here; the caller must save csSettings.
			return csSettings;
		}

		#endregion

	}
}
