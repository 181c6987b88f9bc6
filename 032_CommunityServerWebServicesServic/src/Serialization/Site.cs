/*
 * Data shapes for site-wide settings. SettingsSerialized holds the top-level values and refers to
 * three nested classes that group the contact, email and enabled-application values. Every bool,
 * int and enum member is nullable, so any single value, and any nested group, can be null.
 */
namespace CommunityServer.WebServices.Serialization.Site
{
    using System;

    /// <summary>
    /// A plain property bag with no logic. Its members are independent of each other, and each
    /// nested object is a separate instance that may be null.
    /// </summary>
    public class SettingsSerialized
    {
        public ContactSettingsSerialized Contact { get; set; }
        /// <summary>
        /// Date and time formats are plain strings; nothing here checks them.
        /// </summary>
        public string DateFormat { get; set; }
        public string DefaultSiteUrl { get; set; }
        public EmailSettingsSerialized Email { get; set; }
        public bool? EnableAnonymousPosting { get; set; }
        public bool? EnableContentLanguageFilters { get; set; }
        public EnabledApplicationSettingsSerialized EnabledApplications { get; set; }
        public bool? EnableDisplayCurrentTime { get; set; }
        public bool? EnableDisplayEulaGraphic { get; set; }
        public bool? EnableDisplayPosterIPAddressToModerators { get; set; }
        public bool? EnableDisplayPosterIPAddressToPublic { get; set; }
        public bool? EnableDisplaySiteDescription { get; set; }
        public bool? EnableDisplaySiteStatistics { get; set; }
        public bool? EnableDisplayUserRankAsPicture { get; set; }
        public bool? EnableEmoticons { get; set; }
        public bool? EnablePostCensorship { get; set; }
        public bool? EnablePosterIPAddressTracking { get; set; }
        public bool? EnableRssSearch { get; set; }
        public bool? EnableSecureSyndication { get; set; }
        public bool? EnableWhoIsOnline { get; set; }
        public string Endpoint { get; set; }
        public string Name { get; set; }
        public int? NumberOfTopPosters { get; set; }
        public string RawHeader { get; set; }
        public int? SearchResultsPerPage { get; set; }
        /// <summary>
        /// Both enum members take types from CommunityServer.Components, which define their allowed
        /// values.
        /// </summary>
        public CommunityServer.Components.SectionRatingType? SectionRatingType { get; set; }
        public string SiteDescription { get; set; }
        public string SiteName { get; set; }
        public string TermsOfServiceUrl { get; set; }
        public string TimeFormat { get; set; }
        public int? TimeZone { get; set; }
        public CommunityServer.Components.UserActivityDisplayMode? UserPostingPerformance { get; set; }
    }

    /// <summary>
    /// Contact details of the site, all plain strings with no format checks in this class.
    /// </summary>
    public class ContactSettingsSerialized
    {
        public string AdminEmailAddress { get; set; }
        public string ContactAddress { get; set; }
        public string ContactEmailAddress { get; set; }
        public string ContactFaxNumber { get; set; }
        public string ContactName { get; set; }
    }

    /// <summary>
    /// Mail settings. The port and throttle are nullable ints, and the SMTP and gateway values are
    /// plain strings with no checks applied here.
    /// </summary>
    public class EmailSettingsSerialized
    {
        public string EmailEncoding { get; set; }
        public string EmailSubjectEncoding { get; set; }
        public int? EmailThrottle { get; set; }
        public bool? EnableEmail { get; set; }
        public bool? EnableMailGateway { get; set; }
        public bool? EnableSmtpAuthentication { get; set; }
        public bool? EnableSmtpOverSsl { get; set; }
        public bool? EnableSmtpUseWindowsAuthentication { get; set; }
        public string MailGatewayEmailDomain { get; set; }
        public string MailGatewayRemoteAccessCode { get; set; }
        public string SmtpPassword { get; set; }
        public int? SmtpPortNumber { get; set; }
        public string SmtpServer { get; set; }
        public string SmtpUsername { get; set; }
    }

    /// <summary>
    /// Three nullable switches, one each for blogs, forums and media galleries.
    /// </summary>
    public class EnabledApplicationSettingsSerialized
    {
        public bool? EnableBlogs { get; set; }
        public bool? EnableForums { get; set; }
        public bool? EnableMediaGalleries { get; set; }
    }
}
