/*
 * Converts blog settings in both directions between the server's WeblogConfiguration and the
 * serializable BlogSettingsSerialized shape used by the web service. GetBlogSettings copies the
 * configuration's values out and adds an endpoint URL built from the current request context.
 * PopulateWeblogConfigurationFromBlogApplicaitonSettings goes the other way and merges a received
 * settings object into an existing configuration. Only fields that were actually supplied
 * (non-null) overwrite anything. The two directions are not mirror images: Endpoint, AllowNew,
 * Disabled, DisableSecurityFilter, EnableSkinCache, FileOnly, IsCached and IsLocked are exported
 * but are never read back by the merge.
 */
using CommunityServer.Blogs.Components;
using CommunityServer.Components;
using CommunityServer.Configuration;
using CommunityServer.WebServices.Serialization.Blogs;
using CommunityServer.WebServices.Serialization.Common;

namespace CommunityServer.WebServices.Services.Blogs
{
    /// <summary>
    /// Holds no state; both members are static.
    /// </summary>
    public class BlogSettingsFactory
    {

        /// <summary>
        /// Builds a new settings object from config, which must be non-null. It reads
        /// CSContext.Current for the site URL, so it depends on a current context being available.
        /// </summary>
        public static BlogSettingsSerialized GetBlogSettings (WeblogConfiguration config)
        {
            BlogSettingsSerialized bSettings = new BlogSettingsSerialized ();
            // The endpoint is derived from the full site URL, so it points at the settings service
            // on the site handling the current request.
            ServiceUrls su = new ServiceUrls (CSContext.Current.FullSiteUrl);
            bSettings.Endpoint = su.BlogSettingsUrl ();
            bSettings.AggregatePostCount = config.AggregatePostCount;
            bSettings.AggregatePostSize = config.AggregatePostSize;
            bSettings.AllowNew = config.AllowNew;
            // Attachment extensions come from the nested AttachmentSettings object rather than
            // from config directly, so that object must be non-null here.
            bSettings.AttachmentTypes = config.AttachmentSettings.Extensions;
            bSettings.AuthenticateOnSectionNotFound = config.AuthenticateOnSectionNotFound;
            bSettings.BaseTheme = config.BaseTheme;
            bSettings.BlogEmailSubscriptionTimeFrequency =
                config.BlogEmailSubscriptionTimeFrequency;
            bSettings.BlogFilesMaxSize = config.BlogFilesMaxSize;
            bSettings.BlogFilesQuota = config.BlogFilesQuota;
            bSettings.BlogFileStorageExtensions = config.BlogFileStorageExtensions;
            bSettings.BlogFileStorageHiddenFiles = config.BlogFileStorageHiddenFiles;
            bSettings.CommentScoreFactor = config.CommentScoreFactor;
            bSettings.CreateBlogDirectories = config.CreateBlogDirectories;
            bSettings.DateScoreFactor = config.DateScoreFactor;
            bSettings.DefaultAggregateTags = config.DefaultAggregateTags;
            // Maps config's DefaultGroupID onto the serialized DefaultGroupId; only the casing
            // differs.
            bSettings.DefaultGroupId = config.DefaultGroupID;
            bSettings.DefaultPingServices = config.DefaultPingServices;
            bSettings.DefaultTheme = config.DefaultTheme;
            // The config property is named DefautApplicationKey and is mapped onto
            // DefaultApplicationKey.
            bSettings.DefaultApplicationKey = config.DefautApplicationKey;
            bSettings.Disabled = config.Disabled;
            bSettings.DisableSecurityFilter = config.DisableSecurityFilter;
            bSettings.EnableAtom = config.EnableAtom;
            bSettings.EnableAutoCreate = config.EnableAutoCreate;
            bSettings.EnableBlogEmailSubscriptions = config.EnableBlogEmailSubscriptions;
            bSettings.EnableBlogFileStorage = config.EnableBlogFileStorage;
            bSettings.EnableCrossPosting = config.EnableCrossPosting;
            bSettings.Enabled = config.Enabled;
            bSettings.EnableRawHeadEditing = config.EnableRawHeadEditing;
            bSettings.EnableRss = config.EnableRss;
            bSettings.EnableSkinCache = config.EnableSkinCache;
            bSettings.EnableThemes = config.EnableThemes;
            bSettings.FileOnly = config.FileOnly;
            bSettings.IndividualPostCount = config.IndividualPostCount;
            bSettings.IsAggregatePublicOnly = config.IsAggregatePublicOnly;
            bSettings.IsCached = config.IsCached;
            bSettings.IsLocked = config.IsLocked;
            bSettings.NoFollow = config.NoFollow;
            bSettings.PostsToScore = config.PostsToScore;
            bSettings.RatingScoreFactor = config.RatingScoreFactor;
            bSettings.RollerEnabled = config.RollerEnabled;
            bSettings.RssCacheWindowInSeconds =
                config.RssCacheWindowInSeconds;
            bSettings.ScorePosts = config.ScorePosts;
            bSettings.ServicePostCountLimit = config.ServicePostCountLimit;
            bSettings.ThemeLocation = config.ThemeLocation;
            bSettings.ViewScoreFactor = config.ViewScoreFactor;

            return bSettings;
        }

        /// <summary>
        /// Applies a partial update: a null field in settings means "not sent" and leaves the
        /// matching config value as it is. Both arguments must be non-null. The config instance
        /// passed in is changed in place and also returned.
        /// </summary>
        public static WeblogConfiguration PopulateWeblogConfigurationFromBlogApplicaitonSettings (
            BlogSettingsSerialized settings,
            WeblogConfiguration config)
        {
            // Each explicit cast unwraps a value only after the null check has passed, so a
            // missing value is skipped rather than causing a failure. For example, an
            // AggregatePostCount of null keeps the current count, while 25 replaces it with 25.
            if (settings.AggregatePostCount != null)
                config.AggregatePostCount = (int) settings.AggregatePostCount;
            if (settings.AggregatePostSize != null)
                config.AggregatePostSize = (int) settings.AggregatePostSize;

            if (settings.AuthenticateOnSectionNotFound != null)
                config.AuthenticateOnSectionNotFound =
                    (bool) settings.AuthenticateOnSectionNotFound;

            // For string fields only null counts as "not sent". An empty string passes the check
            // and overwrites the stored value with an empty one.
            if (settings.BaseTheme != null)
                config.BaseTheme = settings.BaseTheme;

            if (settings.BlogEmailSubscriptionTimeFrequency != null)
                config.BlogEmailSubscriptionTimeFrequency =
                    (int) settings.BlogEmailSubscriptionTimeFrequency;

            if (settings.BlogFilesMaxSize != null)
                config.BlogFilesMaxSize = (int) settings.BlogFilesMaxSize;

            if (settings.BlogFilesQuota != null)
                config.BlogFilesQuota = (int) settings.BlogFilesQuota;

            // The file storage extension and hidden-file values are copied through as given, with
            // no checks on their content.
            if (settings.BlogFileStorageExtensions != null)
                config.BlogFileStorageExtensions =
                    settings.BlogFileStorageExtensions;


            if (settings.BlogFileStorageHiddenFiles != null)
                config.BlogFileStorageHiddenFiles =
                    settings.BlogFileStorageHiddenFiles;

            // The score factors are doubles, so they are unwrapped with a double cast rather than
            // an int cast.
            if (settings.CommentScoreFactor != null)
                config.CommentScoreFactor =
                    (double) settings.CommentScoreFactor;

            if (settings.CreateBlogDirectories != null)
                config.CreateBlogDirectories =
                    (bool) settings.CreateBlogDirectories;

            if (settings.DateScoreFactor != null)
                config.DateScoreFactor = (double) settings.DateScoreFactor;

            if (settings.DefaultAggregateTags != null)
                config.DefaultAggregateTags = settings.DefaultAggregateTags;

            // Writes back to config's DefaultGroupID, which differs from the serialized name only
            // in casing.
            if (settings.DefaultGroupId != null)
                config.DefaultGroupID = (int) settings.DefaultGroupId;

            if (settings.DefaultPingServices != null)
                config.DefaultPingServices = settings.DefaultPingServices;

            if (settings.DefaultTheme != null)
                config.DefaultTheme = settings.DefaultTheme;

            // Writes to the config property spelled DefautApplicationKey.
            if (settings.DefaultApplicationKey != null)
                config.DefautApplicationKey = settings.DefaultApplicationKey;

            if (settings.EnableAtom != null)
                config.EnableAtom = (bool) settings.EnableAtom;

            if (settings.EnableAutoCreate != null)
                config.EnableAutoCreate = (bool) settings.EnableAutoCreate;

            if (settings.EnableBlogEmailSubscriptions != null)
                config.EnableBlogEmailSubscriptions =
                    (bool)
                        settings.EnableBlogEmailSubscriptions;

            if (settings.EnableBlogFileStorage != null)
                config.EnableBlogFileStorage =
                    (bool) settings.EnableBlogFileStorage;

            if (settings.EnableCrossPosting != null)
                config.EnableCrossPosting =
                    (bool) settings.EnableCrossPosting;

            // Enabled is the only one of the on/off pair that can be set through this path.
            // Disabled is exported by GetBlogSettings but never applied here.
            if (settings.Enabled != null)
                config.Enabled = (bool) settings.Enabled;

            if (settings.EnableRawHeadEditing != null)
                config.EnableRawHeadEditing =
                    (bool) settings.EnableRawHeadEditing;

            if (settings.EnableRss != null)
                config.EnableRss = (bool) settings.EnableRss;

            if (settings.EnableThemes != null)
                config.EnableThemes = (bool) settings.EnableThemes;

            if (settings.IndividualPostCount != null)
                config.IndividualPostCount =
                    (int) settings.IndividualPostCount;

            if (settings.IsAggregatePublicOnly != null)
                config.IsAggregatePublicOnly =
                    (bool) settings.IsAggregatePublicOnly;

            if (settings.NoFollow != null)
                config.NoFollow = (bool) settings.NoFollow;

            if (settings.PostsToScore != null)
                config.PostsToScore = (int) settings.PostsToScore;

            if (settings.RatingScoreFactor != null)
                config.RatingScoreFactor =
                    (double) settings.RatingScoreFactor;

            if (settings.RollerEnabled != null)
                config.RollerEnabled = (bool) settings.RollerEnabled;

            // The value is a number of seconds and is stored unchanged, with no range check.
            if (settings.RssCacheWindowInSeconds != null)
                config.RssCacheWindowInSeconds =
                    (int) settings.RssCacheWindowInSeconds;

            if (settings.ScorePosts != null)
                config.ScorePosts = (bool) settings.ScorePosts;

            // The limit is copied as given; this method does not validate its range.
            if (settings.ServicePostCountLimit != null)
                config.ServicePostCountLimit =
                    (int) settings.ServicePostCountLimit;

            if (settings.ThemeLocation != null)
                config.ThemeLocation = settings.ThemeLocation;


            if (settings.ViewScoreFactor != null)
                config.ViewScoreFactor = (double) settings.ViewScoreFactor;

            // Attachment types are written into the nested AttachmentSettings object, so that
            // object must be non-null whenever this field is supplied.
            if (settings.AttachmentTypes != null)
                config.AttachmentSettings.Extensions = settings.AttachmentTypes;

            // Returns the same config object it was given. Any persistence of the changes is left
            // to the caller.
            return config;
        }
    }
}
