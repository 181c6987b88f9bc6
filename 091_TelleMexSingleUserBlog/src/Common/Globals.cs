/*
 * Exposes the blog's configuration as static properties read from the 'blog/globalSettings'
 * section of the application configuration. Each property falls back to a constant default when
 * its key is missing. ConfigSettings fetches that section and keeps it in the HttpRuntime cache,
 * through CacheHelper.Insert, for 60 seconds. String properties copy their value into a static
 * field on first use and return that field afterwards, so later configuration changes do not reach
 * them for the life of the application domain; the long and bool properties consult ConfigSettings
 * on every read. On a cache miss, ConfigSettings writes to HttpContext.Current.Trace, and the
 * folder path properties call MapPath, so both need to run inside a request.
 */
namespace TelleMex.SingleUserBlog.Common
{
    using System;
    using System.Web;
    using System.Web.Caching;

    public class Globals
    {
        public static string BlogIndexDataFolderPath
        {
            get
            {
                // Only the configured virtual path is kept in the field. MapPath runs on every
                // read, turning for example '~/App_Data' into a physical folder under the
                // application root.
                if (blogIndexDataFolderPath == null)
                {
                    blogIndexDataFolderPath = ConfigSettings["BlogIndexDataFolderPath"];

                    if (blogIndexDataFolderPath == null)
                    {
                        blogIndexDataFolderPath = defaultBlogIndexDataFolderPath;
                    }
                }

                return HttpContext.Current.Server.MapPath(blogIndexDataFolderPath);
            }
        }

        public static string BlogPostDataFolderPath
        {
            get
            {
                if (blogPostDataFolderPath == null)
                {
                    blogPostDataFolderPath = ConfigSettings["BlogPostDataFolderPath"];
                    
                    if (blogPostDataFolderPath == null)
                    {
                        blogPostDataFolderPath = defaultBlogPostDataFolderPath;
                    }
                }

                // Same as BlogIndexDataFolderPath, with a default of '~/App_Data/Posts', mapped to
                // a physical path on each read.
                return HttpContext.Current.Server.MapPath(blogPostDataFolderPath);
            }
        }

        public static string UserPassword
        {
            get
            {
                if (userPassword == null)
                {
                    userPassword = ConfigSettings["UserPassword"];
                    
                    if (userPassword == null)
                    {
                        userPassword = defaultUserPassword;
                    }
                }

                return userPassword;
            }
        }

        public static string UserLoginName
        {
            get
            {
                if (userLoginName == null)
                {
                    userLoginName = ConfigSettings["UserLoginName"];
                    
                    if (userLoginName == null)
                    {
                        userLoginName = defaultUserLoginName;
                    }
                }

                return userLoginName;
            }
        }

        /// <summary>
        /// Re-reads the key on every call. A value that long.Parse rejects sets the field back to
        /// 3600. When the key is absent, the field keeps whatever was last stored, starting at the
        /// default.
        /// </summary>
        public static long CacheTimeoutSeconds
        {
            get
            {
                if (ConfigSettings["DefaultCacheTimeoutSeconds"] != null)
                {
                    try
                    {
                        cacheTimeoutSeconds = long.Parse(ConfigSettings["DefaultCacheTimeoutSeconds"]);
                    }
                    catch
                    {
                        cacheTimeoutSeconds = defaultCacheTimeoutSeconds;
                    }
                }

                return cacheTimeoutSeconds;
            }
        }

        public static string SmtpMailServer
        {
            get
            {
                if (smtpMailServer == null)
                {
                    smtpMailServer = ConfigSettings["SmtpMailServer"];
                    
                    if (smtpMailServer == null)
                    {
                        smtpMailServer = defaultSmtpMailServer;
                    }
                }

                return smtpMailServer;
            }
        }

        public static string UserDataCookieName
        {
            get
            {
                if (userDataCookieName == null)
                {
                    userDataCookieName = ConfigSettings["UserDataCookieName"];
                    
                    if (userDataCookieName == null)
                    {
                        userDataCookieName = defaultUserDataCookieName;
                    }
                }

                return userDataCookieName;
            }
        }

        public static string UrlBasePage
        {
            get
            {
                if (urlBasePage == null)
                {
                    urlBasePage = ConfigSettings["BasePagePath"];

                    if (urlBasePage == null)
                    {
                        urlBasePage = defaultUrlBasePage;
                    }
                }

                return urlBasePage;
            }
        }

        public static string UrlStartPath
        {
            get
            {
                if (urlStartPath == null)
                {
                    urlStartPath = ConfigSettings["BaseUrlPath"];
                    
                    if (urlStartPath == null)
                    {
                        urlStartPath = defaultUrlStartPath;
                    }
                }

                // A trailing slash is added once, so callers can append relative paths such as
                // 'Images/Expand.gif' directly. For example, a configured value ending in
                // 'SingleUserBlogWeb' becomes one ending in 'SingleUserBlogWeb/'.
                if (!urlStartPath.EndsWith("/")) { urlStartPath = urlStartPath + "/"; }

                return urlStartPath;
            }
        }

        public static string AdministratorEmail
        {
            get
            {
                if (adminEmail == null)
                {
                    adminEmail = ConfigSettings["AdministratorEmail"];
                    
                    if (adminEmail == null)
                    {
                        adminEmail = defaultAdminEmail;
                    }
                }

                return adminEmail;
            }
        }

        public static string FromEmail
        {
            get
            {
                if (fromEmail == null)
                {
                    fromEmail = ConfigSettings["FromEmail"];
                    
                    if (fromEmail == null)
                    {
                        fromEmail = defaultFromEmail;
                    }
                }

                return fromEmail;
            }
        }

        public static string RssFeedImagePath
        {
            get
            {
                if (rssFeedImagePath == null)
                {
                    rssFeedImagePath = ConfigSettings["RssFeedImagePath"];
                    
                    if (rssFeedImagePath == null)
                    {
                        rssFeedImagePath = defaultRssFeedImagePath;
                    }
                }

                return rssFeedImagePath;
            }
        }

        /// <summary>
        /// Parsed with bool.Parse, which accepts 'true' or 'false' in any letter case and with
        /// surrounding whitespace; anything else resets the field to false. Without the key, the
        /// last stored value is returned, and that value starts as false.
        /// </summary>
        public static bool RequiresUserAccount
        {
            get
            {
                if (ConfigSettings["RequiresUserAccount"] != null)
                {
                    try
                    {
                        requiresUserAccount = bool.Parse(ConfigSettings["RequiresUserAccount"]);
                    }
                    catch
                    {
                        requiresUserAccount = defaultRequiresUserAccount;
                    }
                }

                return requiresUserAccount;
            }
        }

        /// <summary>
        /// Same rules as RequiresUserAccount, using the ModerationRequired key.
        /// </summary>
        public static bool ModerationRequired
        {
            get
            {
                if (ConfigSettings["ModerationRequired"] != null)
                {
                    try
                    {
                        moderationRequired = bool.Parse(ConfigSettings["ModerationRequired"]);
                    }
                    catch
                    {
                        moderationRequired = defaultModerationRequired;
                    }
                }

                return moderationRequired;
            }
        }

        // Prevent class from being instantiated.
        private Globals()
        {
        }

        /// <summary>
        /// Looks up the settings in HttpRuntime.Cache under 'Globals_ConfigSettings'. On a miss, it
        /// reads the configuration section again. When that section is absent or is not a
        /// NameValueCollection, an empty collection is used instead, so every getter still gets a
        /// collection and falls back to its default rather than hitting a null reference. The
        /// result is passed to CacheHelper.Insert with an absolute expiration 60 seconds ahead.
        /// </summary>
        private static System.Collections.Specialized.NameValueCollection ConfigSettings
        {
            get
            {
                string key = "Globals_ConfigSettings";
                
                System.Collections.Specialized.NameValueCollection settings = HttpRuntime.Cache[key] as System.Collections.Specialized.NameValueCollection;

                if (settings == null)
                {
                    HttpContext context = HttpContext.Current;
                    // Writes a message to the request's trace log on each cache miss.
                    context.Trace.Write("Configuration", "Fetching data for Globals.ConfigSettings");

                    // grab the 'blog' section from web.config
                    settings = System.Configuration.ConfigurationManager.GetSection("blog/globalSettings") as System.Collections.Specialized.NameValueCollection;

                    if (settings == null)
                    {
                        settings = new System.Collections.Specialized.NameValueCollection();
                    }

                    // store in cache
                    DateTime absoluteExpiration = System.DateTime.Now.AddSeconds(60);
                    CacheHelper.Insert(key, settings, null, absoluteExpiration);
                }

                return settings;
            }
        }

        /// <summary>
        /// Fallbacks used when the configuration lacks a key. The string defaults are copied into
        /// the fields below on first read.
        /// </summary>
        private const string defaultBlogIndexDataFolderPath = "~/App_Data";
        private const string defaultBlogPostDataFolderPath = "~/App_Data/Posts";
        private const string defaultUserPassword = "password";
        private const string defaultUserLoginName = "Administrator";
        private const long defaultCacheTimeoutSeconds = 3600;
        private const string defaultSmtpMailServer = "localhost";
        private const string defaultUserDataCookieName = "SingleUserBlog_UserData";
        private const string defaultUrlBasePage = "/SingleUserBlogWeb";
        private const string defaultUrlStartPath = "http://localhost/SingleUserBlogWeb/";
        private const string defaultAdminEmail = "administrator@someMailServer.com";
        private const string defaultFromEmail = "notifications@someMailServer.com";
        private const string defaultRssFeedImagePath = "http://localhost/SingleUserBlogWeb/Images/RssFeedImage.png";
        private const bool defaultRequiresUserAccount = false;
        private const bool defaultModerationRequired = false;

        /// <summary>
        /// Null means the setting has not been read yet; each string getter fills its field once.
        /// </summary>
        private static string blogIndexDataFolderPath = null;
        private static string blogPostDataFolderPath = null;
        private static string userPassword = null;
        private static string userLoginName = null;
        /// <summary>
        /// Starts at the default, so CacheTimeoutSeconds has a value before any valid setting is
        /// seen.
        /// </summary>
        private static long cacheTimeoutSeconds = defaultCacheTimeoutSeconds;
        private static string smtpMailServer = null;
        private static string userDataCookieName = null;
        private static string urlBasePage = null;
        private static string urlStartPath = null;
        private static string adminEmail = null;
        private static string fromEmail = null;
        private static string rssFeedImagePath = null;
        /// <summary>
        /// These bool fields start as false, matching the declared defaults.
        /// </summary>
        private static bool requiresUserAccount;
        private static bool moderationRequired;
    }
}
