using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Security.Principal;
using System.Web;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// One context per web request, kept in HttpContext.Items, or one per background thread, kept
	/// in a thread-static field. Most values load lazily on first read and then stay cached for the
	/// life of the context, so setters that change an input do not refresh values already derived
	/// from it.
	/// </summary>
	public sealed class CSContext
	{
		#region constructors

		private CSContext(Uri uri, string siteUrl)
		{
			Initialize(new NameValueCollection(), uri, uri.ToString(), siteUrl);
		}

		/// <summary>
		/// The HttpContext is assigned before Initialize runs because GetSiteUrl reads the request
		/// through _httpContext. With includeQS false the query string stays null until a URL
		/// rewrite copies it, so query helpers that index QueryString would throw before then.
		/// </summary>
		private CSContext(HttpContext context, bool includeQS)
		{
			_httpContext = context;
			if(includeQS)
				Initialize(new NameValueCollection(context.Request.QueryString), context.Request.Url, context.Request.RawUrl, GetSiteUrl());
			else
				Initialize(null, context.Request.Url, context.Request.RawUrl, GetSiteUrl());
		}

		private void Initialize(NameValueCollection qs, Uri uri, string rawUrl, string siteUrl)
		{
			_queryString = qs;
			_siteUrl = siteUrl;
			_currentUri = uri;
			_rawUrl = rawUrl;
		}

		#endregion

		#region static methods
		/// <summary>
		/// Create an empty context to use when a SiteSettings cannot be determined.
		/// </summary>
		/// <returns></returns>
		public static CSContext CreateEmptyContext()
		{
			//just a blank context that provides little information about the environment
			var c = new CSContext(new Uri("http://CreateEmptyContext"), "http://CreateEmptyContext");
			// Marking the context empty stops SiteSettings and SettingsID from trying to look
			// settings up by the placeholder URL.
			c._isEmpty = true;
			SaveContextToStore(c);
			return c;
		}

		public static CSContext Create(int settingsID)
		{
			SiteSettings ss = SiteSettingsManager.GetSiteSettings(settingsID);
			CSContext context;
			try {
                // A SiteDomainUrl that is not a valid absolute URI makes the Uri constructor
                // throw. The failure is logged and the placeholder URL is used instead, while the
                // settings that were loaded are still attached below.
                context = new CSContext(new Uri(ss.SiteDomainUrl), ss.SiteDomainUrl);
			}
			catch (Exception ex) {
				var csex = new CSException(CSExceptionType.UnknownError, string.Format("CSContext failed to load a valid url for settingsid {0}. Url in database {1}. Reason {2}", settingsID, ss.SiteDomainUrl, ex.Message));
				csex.Log(settingsID);
				context = new CSContext(new Uri("http://CreateEmptyContext"), "http://CreateEmptyContext");
			}
			context.SiteSettings = ss;
			SaveContextToStore(context);
			return context;
			
		}

		/// <summary>
		/// Creates a new CSContext from an HttpContext. Should only be called when no CSContext exists in the HttpContext's Items dictionary.
		/// </summary>
		public static CSContext Create(HttpContext context)
		{
			return Create(context, false);
		}


        /// <summary>
        /// Creates a new CSContext from an HttpContext. Should only be called when no CSContext exists in the HttpContext's Items dictionary.
        /// </summary>
        public static CSContext Create(HttpContext context, bool isReWritten)
        {
            // The query string is copied straight away, so any rewrite applied to the request
            // afterwards is not reflected in QueryString.
            var context2 = new CSContext(context, true);
            context2.IsUrlReWritten = isReWritten;
            SaveContextToStore(context2);
            return context2;
        }

        /// <summary>
        /// Should only be called when context is empty since QS has not been captured yet
        /// </summary>
        internal void ExecuteUrlReWrite()
        {
            // This runs only when a rewriter was deferred by Create with reWriteNow false. The
            // query string is copied only after the rewrite, so it picks up the parameters the
            // rewrite adds.
            if (urwd != null)
            {
                this.IsUrlReWritten = urwd(this.Context);
                this._queryString = new NameValueCollection(this.Context.Request.QueryString);
            }
        }

        public static CSContext Create(HttpContext context, UrlReWriterDelegate rewriter, bool reWriteNow)
        {
            var context2 = new CSContext(context, false);

            // The context is stored before the rewriter runs, so a rewriter that reads
            // CSContext.Current gets this instance rather than creating a second one.
            SaveContextToStore(context2);

            if (reWriteNow)
            {
                context2.IsUrlReWritten = rewriter(context);
                context2._queryString = new NameValueCollection(context.Request.QueryString);
            }
            else
            {
                context2.urwd = rewriter;
            }

            return context2;
        }

        /// <summary>
        /// Crates a CSContext. The app name fo the URI and the passed string must be identical
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="appName"></param>
        /// <returns></returns>
        public static CSContext Create(Uri uri, string appName)
		{
			var context = new CSContext(uri, appName);
			SaveContextToStore(context);
			return context;
		}


		/// <summary>
		/// Key for the per-request instance in HttpContext.Items. The same key is checked by
		/// Current.
		/// </summary>
		private static readonly string dataKey = "CSContextStore";

		/// <summary>
		/// An always available property that will always return the "current" context
		/// </summary>
		[ThreadStatic]
		private static CSContext currentContext = null;
        public static CSContext Current
        {
            get
            {
                // A web request always takes priority over the thread-static field, so a value
                // stored in currentContext is ignored while HttpContext.Current is set.
                var context = HttpContext.Current;
                if (context != null)
                {
                    if (context.Items.Contains(dataKey))
                    {
                        var cscontext = context.Items[dataKey] as CSContext;
                        return cscontext;
                    }
                    else
                    {
                        // This is an auto-create path for requests where no Create call ran. The
                        // query string is copied without any rewrite.
                        var cscontext = new CSContext(context, true);
                        SaveContextToStore(cscontext);
                        return cscontext;
                    }
                }
                else
                {
                    if (currentContext == null)
                    {
                        // A thread with no context falls back to the first site returned. On a
                        // multi-site install this may not be the site the job is meant for, so
                        // background jobs should call Create with an explicit settings ID first.
                        int[] settingsIds = SiteSettingsManager.GetSettingIDs();
                        if (settingsIds.Length > 0)
                        {
                            SaveContextToStore(Create(settingsIds[0]));
                        }
                    }

                    if (currentContext == null)
                    {
                        // This happens only when there is no HttpContext and no site settings
                        // exist at all.
                        throw new Exception("No CSContext exists in the Current Application. AutoCreate fails since HttpContext.Current is not accessible.");
                    }

                    return currentContext;
                }
            }
        }

		private static void SaveContextToStore(CSContext context)
		{
			// The store is chosen by whether an HttpContext is attached, not by whether
			// HttpContext.Current is set.
			if (context.IsWebRequest)
				context.Context.Items[dataKey] = context;
			else
				currentContext = context;
		}

		/// <summary>
		/// Only used in Background threads
		/// </summary>
		public static void Unload()
		{
			// Thread-pool threads are reused, so without this call the next job on the same thread
			// would inherit this context.
			currentContext = null;
		}

		#endregion

		#region private properties
		private NameValueCollection _queryString;
		private string _siteUrl;

		private System.Uri _currentUri;

		/// <summary>
		/// An internal collection of data items that is storable
		/// </summary>
		private HybridDictionary _items = new HybridDictionary();
		private string rolesCacheKey = null;
		private bool _isUrlReWritten = false;
		private bool _isEmpty = false;
		private string _rawUrl;
        /// <summary>
        /// Stored lowercased by the setter. The setter throws on a null value.
        /// </summary>
        private string authenticationType = "internal";

		private HttpContext _httpContext = null;

        private UrlReWriterDelegate urwd = null;

		private string _rootPath = null;
		#endregion


        #region Applications
        /// <summary>
        /// Collects all of the application specific data and instances for the context
        /// </summary>
        private ApplicationContexts _applicationContexts;
        #endregion

		#region Core Data

		private User _accessingUser = null;

		private User _impersonator = null;

		private DateTime requestStartTime = DateTime.Now;

		private SiteSettings _currentSettings = null;

		private Guid _anonUserId = Guid.Empty;

		private int _settingsID = -1;

		private CommunityServer.Configuration.CSConfiguration _config;

		private SiteStatistics _stats;

		private ThemeConfigurationData _siteThemeData = null;
		private ThemeConfigurationPreviewCookie _themePreviewCookie = null;
		private string _siteTheme = null;

		private User _tokenUser = null;
		#endregion

		#region ApplicationType & Current
		private ApplicationType _applicationType = ApplicationType.Unknown;

		private bool _hasReadApplicationType = false;

		private Dictionary<Type, object> _currentObjects = new Dictionary<Type, object>();
		#endregion

		#region Current Uri

		private string _hostPath;

		private string _applicationPath;

		private string _fullSiteUrl;

		private bool _isModal = false;
		#endregion

		#region QueryString Elements
		private DateTime _date = DateTime.MinValue;

		private string _queryText;

		private string _returnUrl;

		private string[] _tags;

        /// <summary>
        /// -2 means not yet computed, because -1 is a meaningful intermediate value in PageIndex.
        /// </summary>
        private int _pageIndex = -2;

		private string _url;

		private string _args;
		#endregion

		#region public properties
		public IDictionary Items
		{
			get { return _items; }
		}

		public object this[string key]
		{
			get { return Items[key]; }
			set { Items[key] = value; }
		}

		/// <summary>
		/// Querystring of the current request.
		/// </summary>
		public NameValueCollection QueryString
		{
			get { return _queryString; }
			set { _queryString = value; }
		}

		/// <summary>
		/// Type of authentication for the context.
		/// Available authentication types are defined in the AuthenticationManager class.
		/// </summary>
		public string AuthenticationType
		{
			get { return authenticationType; }
			set { authenticationType = value.ToLower(); }
		}

		/// <summary>
		/// Identifies whether the current context is the result of a web request (HttpContext associated with it)
		/// </summary>
		public bool IsWebRequest
		{
			get { return Context != null; }
		}

		public bool IsAuthenticated
		{
			get { return !User.IsAnonymous; }
		}

		public string RewrittenUrlName
		{
			get { 
				if(this.IsWebRequest == false) 
					return null; 
				
				// The rewrite module is expected to put the match name in HttpContext.Items under
				// this key.
				if(this.Context.Items["ReWritteUrlMatchKey"] as string != null) 
					return this.Context.Items["ReWritteUrlMatchKey"] as string;
				
				return null;
			}
		}

		public bool RewrittenUrlIsIndexable
		{
			get
			{
				bool indexable = true;

				if (this.IsWebRequest && this.Context.Items ["ReWritteUrlIndexableKey"] != null && !string.IsNullOrEmpty(this.Context.Items ["ReWritteUrlIndexableKey"].ToString ()))
				{
					// Enum.Parse throws on a value that is not an IndexableOption name. Parsing
					// here is case-sensitive.
					CommunityServer.Urls.IndexableOption ixable = (CommunityServer.Urls.IndexableOption)Enum.Parse (typeof (CommunityServer.Urls.IndexableOption), this.Context.Items ["ReWritteUrlIndexableKey"].ToString ());
					// FirstPageOnly keeps only the first page indexable: PageIndex is zero-based,
					// so page 2 (PageIndex 1) is not indexable.
					if (ixable == CommunityServer.Urls.IndexableOption.FirstPageOnly && this.PageIndex > 0)
					{
						indexable = false;
					}
					else if (ixable == CommunityServer.Urls.IndexableOption.NotIndexable)
					{
						indexable = false;
					}
				}
				return indexable;
			}
		}

		

		/// <summary>
		/// Http context associated with the context. May be null if the context is derived from something other than a web request.
		/// </summary>
		public System.Web.HttpContext Context
		{
			get { return _httpContext; }
		}

		/// <summary>
		/// Dns Name of the application context.
		/// </summary>
		public string SiteUrl
		{
			get { return _siteUrl; }
		}

		public Guid AnonymousUserID
		{
			get
			{
				// Guid.Empty means not yet looked up. Outside a web request the value stays empty.
				if(_anonUserId == Guid.Empty && this.IsWebRequest)
					_anonUserId = CommunityServer.Components.Users.GetAnonyousUserTrackingID(this.Context);
				return _anonUserId;
			}
		}

		/// <summary>
		/// Empty contexts are created when there is not enough information around to determine a proper CSContext.
		/// Currently empty contexts are being used to throw an exception when a feed cannot be loaded.
		/// </summary>
		public bool IsEmpty
		{
			get { return _isEmpty; }
		}
		#endregion

		#region public methods

        /// <summary>
        /// Returns a GUID value associated with the Define key.
        /// </summary>
		public Guid GetGuidFromQueryString(string key)
		{
			var guidValue = Guid.Empty;
			var value = QueryString[key];
			if(value == null)
				return guidValue;
			
			try
			{
				//QueryString["CommentID"] returns a range of the type '2b30public#_lnknewcom_posted' so grab the first element for a valid GUID
				if(value.IndexOf("#") > 0)
                    value = value.Substring(0, value.IndexOf("#"));

				// Malformed GUIDs are swallowed and give Guid.Empty rather than an exception.
				guidValue = new Guid(value);
			}
			catch{}

			return guidValue;
		}

        /// <summary>
        /// Returns an integer value associated with the Define key.
        /// </summary>
        public int GetIntFromQueryString(string key, int defaultValue)
        {
        	// This throws NullReferenceException when QueryString is null, which is the case for a
        	// deferred rewrite that has not run yet.
        	string value = QueryString[key];
        	if (value != null)
        	{
        		//QueryString["CommentID"] returns a range of the type '2b30public#_lnknewcom_posted' so grab the first element for a valid string that can convert to an int
        		if (value.IndexOf("#") > 0)
        			value = value.Substring(0, value.IndexOf("#"));

        		try
        		{
        			// Non-numeric or overflowing values fall back to defaultValue. For example,
        			// "12#x" gives 12, and "abc" returns the default.
        			defaultValue = Convert.ToInt32(value);
        		}
        		catch
        		{
        		}
        	}

        	return defaultValue;
        }

        /// <summary>
        /// Similar to HttpServer.MapPath except works in a non web context
        /// </summary>
        /// <param name="path">A physical or relative path</param>
		public string MapPath(string path)
		{
            if (_httpContext != null)
                return _httpContext.Server.MapPath(path);
            else
                return PhysicalPath(path.Replace("/", System.IO.Path.DirectorySeparatorChar.ToString()).Replace("~", ""));
		}

        /// <summary>
        /// Takes a path and returns a physical one. Use this method instead of MapPath for paths that are already physical to
        /// avoid the special characters that can get passed to MapPath from causing issues
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string PhysicalPath(string path)
        {
            // Trimming both sides ensures exactly one separator at the join. For example,
            // "C:\app\" plus "\x" gives "C:\app\x".
            return string.Format("{0}{1}{2}", RootPath().TrimEnd(System.IO.Path.DirectorySeparatorChar), System.IO.Path.DirectorySeparatorChar, path.TrimStart(System.IO.Path.DirectorySeparatorChar));
        }

		private string RootPath()
		{
			if(_rootPath == null)
			{
				// Computed once per context. FilesPath is appended with a duplicate leading
				// separator dropped, so "C:\app\" plus "/files" gives "C:\app\files".
				_rootPath = AppDomain.CurrentDomain.BaseDirectory;

				string directorySeparator = System.IO.Path.DirectorySeparatorChar.ToString();
				_rootPath = _rootPath.Replace("/", directorySeparator);

				string path = Config.FilesPath;
				if(path != null)
				{
					string filesPath = path.Replace("/", directorySeparator);
					if(filesPath.Length > 0 && filesPath.StartsWith(directorySeparator) && _rootPath.EndsWith(directorySeparator))
						_rootPath += filesPath.Substring(1);
					else
						_rootPath += filesPath;
				}
			}
			return _rootPath;
		}

		private string GetSiteUrl()
		{
			//check for override
			string appOverride = Config.ApplicationOverride;
			// An ApplicationOverride setting replaces the host-based key used to find site
			// settings.
			if(appOverride != null)
				return appOverride;

			//remove www and trailing slash ('/')
			string host = _httpContext.Request.Url.Host.Replace("www.", string.Empty);
			string applicationPath = _httpContext.Request.ApplicationPath;
			if(applicationPath.EndsWith("/"))
				applicationPath = applicationPath.Remove(applicationPath.Length - 1, 1);

            return host + applicationPath;
		}
		#endregion

        #region Application Support
        /// <summary>
        /// Provides access to an instance of every application
        /// </summary>
        public ApplicationContexts ApplicationContexts
        {
            get { if (_applicationContexts == null)_applicationContexts = new ApplicationContexts(this); return _applicationContexts; }
        }
        #endregion

		#region SiteTheme Properties
		/// <summary>
		/// Returns the site theme for the given context
		/// </summary>
		/// <returns></returns>
		public string SiteTheme
		{
			get
			{
				if (_siteTheme == null)
				{
					// Resolution order: a preview theme that exists, then the site default, then
					// "hawaii", then the first configured theme. If no themes exist the value
					// stays null and is looked up again on the next read.
					if (ThemePreviewCookie.IsPreviewing() && ThemeConfigurations.ThemeConfigurationExists(ThemePreviewCookie.GetPreviewTheme()))
						_siteTheme = ThemePreviewCookie.GetPreviewTheme().ToLower();
					else
					{

						if (!ThemeConfigurations.ThemeConfigurationExists(SiteSettings.DefaultTheme))
						{
							if (ThemeConfigurations.ThemeConfigurationExists("hawaii"))
								_siteTheme = "hawaii";
							else
							{
								List<ThemeConfiguration> themeConfigurations = ThemeConfigurations.GetThemeConfigurations();
								if (themeConfigurations.Count > 0)
									_siteTheme = themeConfigurations[0].ThemeName;
							}
						}
						else
							_siteTheme = SiteSettings.DefaultTheme.ToLower();
					}
				}
				return _siteTheme;
			}
			set
			{
				// Unknown theme names are ignored, so the setter can never store a theme with no
				// configuration. It does not reset SiteThemeData that was already cached.
				if (value != string.Empty)
				{
					if (ThemeConfigurations.ThemeConfigurationExists(value))
						_siteTheme = value;
				}
			}
		}

		public ThemeConfigurationPreviewCookie ThemePreviewCookie
		{
			get
			{
				if (_themePreviewCookie == null)
					_themePreviewCookie = ThemeConfigurationDatas.GetPreviewCookie(Context);

				return _themePreviewCookie;
			}
		}

		public ThemeConfigurationData SiteThemeData
		{
			get
			{
                if (_siteThemeData == null)
                {
                    if (ThemePreviewCookie.IsPreviewing())
                        _siteThemeData = ThemeConfigurationDatas.GetThemeConfigurationData(SiteTheme, ThemePreviewCookie.PreviewID, true);
                    else
                        _siteThemeData = ThemeConfigurationDatas.GetThemeConfigurationData(SiteTheme, true);
                }

                // A missing theme gives an empty data object, so callers never receive null.
                if (_siteThemeData == null)
                    _siteThemeData = new ThemeConfigurationData();

				return _siteThemeData;
			}
		}
		#endregion

		#region User Helper Propreties
		/// <summary>
		/// Gets/sets User directly, will not be validated in the context of a site (or application)
		/// </summary>
		public User User
		{
			get
			{
				// Outside a resolvable site, User stays null, and IsAuthenticated would then
				// throw.
				if(_accessingUser == null && SiteSettings != null)
					_accessingUser = CommunityServer.Components.Users.GetUser(true);

				return _accessingUser;
			}
			set
			{
				_accessingUser = value;
			}
		}

		public User Impersonator
		{
			get
			{
				if(_impersonator == null && SiteSettings != null)
					_impersonator = CommunityServer.Components.Users.GetImpersonatorFromCookie(Context);

				return _impersonator;
			}
		}

		public bool IsTokenRequest
		{
            get { return IsUserTokenRequest || IsPrivateTokenRequest; }
		}
		public bool IsPrivateTokenRequest
		{
			get
			{
				return !Globals.IsNullorEmpty(PrivateToken);
			}
		}
		public bool IsUserTokenRequest
		{
            get
            {
                return !Globals.IsNullorEmpty(Token);
            }
		}

		private User TokenUser
		{
			get
			{
				if(_tokenUser == null)
				{
					string username = null;
					if(Context != null && Context.Request["UserName"] != null)
						username = Context.Request["UserName"];

					if(!Globals.IsNullorEmpty(username) && IsTokenRequest)
					{
						User user = Users.GetUser(0, username, true, true);
						if(user != null && !user.IsAnonymous)
						{
							if(IsUserTokenRequest)
							{
								// The Guid constructor throws on a malformed token, so a bad Token
								// or PrivateToken surfaces as an exception on this path.
								Guid publicToken = new Guid(Token);
								if(user.PublicToken == publicToken)
									_tokenUser = user;	
							}
							else if(IsPrivateTokenRequest)
							{
								Guid privateToken = new Guid(PrivateToken);
								if(TemporaryUserTokens.Validate(user.UserID, privateToken))
									_tokenUser = user;
							} 
						}
					}
				}
				return _tokenUser;
			}
		}

		#endregion

		#region User Helper Methods

		/// <summary>
		/// Allow this context to accept tokens. Passing false to this method allows external apis to accept user tokens
		/// which grant read-only access to the user. Passing true to this method allows the context to accept private
		/// tokens - these tokens are used for internal requests that require a user be logged in, but are not subject to 
		/// the anonymous users can vote policies.
		/// </summary>
		/// <param name="requirePrivateToken"></param>
		public void AllowTokenRequests(bool requirePrivateToken)
		{
			// Only the token kind the caller asked for is honoured. If validation fails, TokenUser
			// is null, and User then reloads the normal user on its next read.
			if((requirePrivateToken && IsPrivateTokenRequest) || (!requirePrivateToken && IsUserTokenRequest))
				User = TokenUser;
		}
		#endregion

		#region Site Settings
		/// <summary>
		/// Returns the context-relevant site settings. If none is found a new CSSiteSettings object is created with default information.
		/// </summary>
		public SiteSettings SiteSettings
		{
			get
			{
				if(_currentSettings == null && !this.IsEmpty)			
					_currentSettings = SiteSettingsManager.GetSiteSettings(SiteUrl);

				return _currentSettings;
			}
			set
			{
				_currentSettings = value;
			}
		}
		#endregion

		#region Configuration & Statistics
		public CommunityServer.Configuration.CSConfiguration Config
		{
			get
			{
				if (_config == null)
				{
					_config = CommunityServer.Configuration.CSConfiguration.GetConfig();
				}
				return _config;
			}
		}

		public SiteStatistics Statistics
		{
			get
			{
				if (_stats == null && SiteSettings != null)
					_stats = SiteStatistics.LoadSiteStatistics(SiteSettings.SettingsID, true, 3);

				return _stats;
			}
		}
		#endregion

		#region SiteSettings Helpers

		/// <summary>
		/// Convenience method to get the SettingsID from the available CSContext.
		/// </summary>
		public int SettingsID
		{
			get
			{
				// If SiteSettings is null for a non-empty context, this throws.
				if(_settingsID == -1 && !IsEmpty)
					_settingsID = SiteSettings.SettingsID;

				return _settingsID;
			}
		}
		#endregion

		#region Request / Query String Helpers
		/// <summary>
		/// DateTime that this context was stored
		/// </summary>
		public DateTime RequestStartTime
		{
			get{ return requestStartTime; }
		}

		public string RolesCacheKey
		{
			get { return rolesCacheKey; }
			set { rolesCacheKey = value; }
		}

		public bool IsUrlReWritten
		{
			get { return _isUrlReWritten; }
			set { _isUrlReWritten = value; }
		}

		public string RawUrl
		{
			get{ return _rawUrl; }
			set{ _rawUrl = value; }
		}

		#endregion

		#region Application


		/// <summary>
		/// Returns/sets the application type for the context.
		/// </summary>
		public ApplicationType ApplicationType
		{
            get
            {
                // The AppType query value wins over the value the rewrite stored, and Enum.Parse
                // throws on an unknown name. When neither source is present the flag stays unset,
                // so both are checked again on every read.
                if (!_hasReadApplicationType && !string.IsNullOrEmpty(QueryString["AppType"]))
                {
                    _applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), QueryString["AppType"]);
                    _hasReadApplicationType = true;
                }
                else if (!_hasReadApplicationType && this.Context != null && this.Context.Items.Contains("ReWritteUrlApplicationType"))
                {
                    var appString = this.Context.Items["ReWritteUrlApplicationType"] as string;
                    if (string.IsNullOrEmpty(appString))
                    {
                        _applicationType = ApplicationType.Unknown;
                    }
                    else
                    {
                        _applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), appString, true);
                    }
                    _hasReadApplicationType = true;
                }

                return _applicationType;
            }
			set
			{
				if(value != _applicationType)
				{
					_hasReadApplicationType = true;
					_applicationType = value;
					// Cached GetCurrent results belong to the previous application, so they are
					// dropped.
					_currentObjects = new Dictionary<Type, object>();
				}
			}
		}

		
		#endregion

		#region Current Uri Helpers
		/// <summary>
		/// The full Uri for the URl requested
		/// </summary>
		public Uri CurrentUri
		{
			get
			{
				if(_currentUri == null)
				{
					_currentUri = new Uri("http://localhost/cs");
				}
				return _currentUri;
			}
			set
			{
				_currentUri = value;
			}
		}

		/// <summary>
		/// The scheme and authority of the request. Would include ports and username information
		/// </summary>
		public string HostPath
		{
			get
			{
				if(_hostPath == null)
				{
                    // Only port 80 is omitted, so an https URL on the default port 443 still gets
                    // ":443" appended.
                    string portValue = CurrentUri.Port == 80 ? string.Empty : ":" + CurrentUri.Port;
                    _hostPath = string.Format("{0}://{1}{2}", CurrentUri.Scheme, CurrentUri.Host, portValue);
				}
				return _hostPath;
			}
		}

		/// <summary>
		/// Gets/sets the application path portion of the URL, IE. http://a.com/bb/Path - /bb/
		/// Used to build links and relative paths
		/// </summary>
		public string ApplicationPath
		{
			get
			{
				if(_applicationPath == null)
				{
					_applicationPath = "/";
					if(HttpContext.Current != null)
						_applicationPath = HttpContext.Current.Request.ApplicationPath;
					if(_applicationPath == "/")
						_applicationPath = string.Empty;					
				}
				return _applicationPath;
			}
			set
			{
				_applicationPath = value;
			}
		}

		/// <summary>
		/// Return the full URL for part of the site -- http://domain/path/
		/// </summary>
		public string FullSiteUrl
		{
			get { return string.Format("{0}{1}", HostPath, ApplicationPath); }
		}

		/// <summary>
		/// Returns/sets whether the current request is to display a modal version of the page
		/// </summary>
		public bool IsModal
		{
			get{ return _isModal; }
			set{ _isModal = value; }
		}
		#endregion

		#region Current
		/// <summary>
		/// Returns the current object of type T from the application that the context is bound to
		/// </summary>
		/// <typeparam name="T">A class object with Current in it, not a page specific version of Current</typeparam>
		/// <returns></returns>
		public T GetCurrent<T>() where T : class
		{
			Type type = typeof(T);

			object current;
			// A null result is cached as well, so failed lookups are not retried until
			// ApplicationType changes.
			if(_currentObjects.TryGetValue(type, out current) == false)
			{
				try
				{
					current = ApplicationContexts[ApplicationType].GetCurrent<T>();
				}
                catch (CSException)
                {
                    // CSException is rethrown, while any other failure is treated as "no object"
                    // and falls back below.
                    throw;
                }
				catch{} //swallow it in case the CSApplicationData describing the application does not actually exist

				if(current == null)
				{
					// A known application falls back to the Unknown application. An Unknown
					// context searches enabled applications, or ones the user administers, and
					// takes the first one that yields a non-null object.
					if(ApplicationType != ApplicationType.Unknown)
					{
						try
						{
							current = ApplicationContexts[ApplicationType.Unknown].GetCurrent<T>();
						}
						catch {}
					}
					else
					{
						foreach(CSApplicationData application in ApplicationSet.Applications)
						{
							if(application.ApplicationType != ApplicationType.Unknown && (application.Enabled || application.IsApplicationAdministrator()))
							{
								try
								{
									current = GetCurrent<T>(application.ApplicationType);
									if(current != null)
										break;
								}
								catch{}
							}
						}
					}
				}

				_currentObjects[type] = current;
			}

			return current as T;
		}

        /// <summary>
        /// Returns the current object of type T from a specific application
        /// </summary>
        /// <typeparam name="T">The type of object</typeparam>
        /// <param name="applicationType">The application from which to retreive the object</param>
        /// <returns></returns>
        public T GetCurrent<T>(ApplicationType applicationType) where T : class
        {
            try
            {
                return ApplicationContexts[applicationType].GetCurrent<T>() as T;
            }
            catch
            {
                return default(T);
            }
        }
		#endregion

		#region QueryString

		/// <summary>
		/// Returns the value of the "Y", "M", "D" grouping of querystring parameters as a date. Defaults to today's date.
		/// </summary>
		public DateTime Date
		{
			get
			{
				if(_date == DateTime.MinValue)
					_date = new DateTime(GetIntFromQueryString("Y",DateTime.Today.Year), GetIntFromQueryString("M",1), GetIntFromQueryString("D", 1));

				return _date;
			}
		}


		/// <summary>
		/// Gets the PrivateToken from the querystring.
		/// </summary>
		public string PrivateToken
		{
			get 
			{ 
				// The request's raw query string is used only when no copy was captured. If a copy
				// exists it wins, even when it lacks the key.
				if(QueryString != null)
					return QueryString["PrivateToken"];
				else if(IsWebRequest)
					return Context.Request.QueryString["PrivateToken"];
				return null;
			}
		}

		/// <summary>
		/// Gets the Token from the querystring.
		/// </summary>
		public string Token
		{
			get 
			{
				if(QueryString != null)
					return QueryString["Token"];
				else if(IsWebRequest)
					return Context.Request.QueryString["Token"];
				return null;
			}
		}

		/// <summary>
		/// Search query
		/// </summary>
		public string QueryText
		{
			get
			{
				if( _queryText == null )
					_queryText = QueryString["q"];
				return _queryText;
			}
		}

		/// <summary>
		/// Return Url
		/// </summary>
		public string ReturnUrl
		{
			get
			{
				if( _returnUrl == null )
					_returnUrl = QueryString["returnUrl"];
				return _returnUrl;
			}
		}
	
		/// <summary>
		/// Tags querystring split by '/'
		/// </summary>
		public string[] Tags
		{
			get
			{
				if( _tags == null && !Globals.IsNullorEmpty(QueryString["Tags"]) )
				{
					// Each segment is URL-decoded, then HTML-encoded only if it contains '<', '>'
					// or a quote. When the parameter is absent the result is null, not an empty
					// array.
					_tags = QueryString["Tags"].Split('/');
					for( int i = 0; i < _tags.Length; i++)
					{
						_tags[i] = Globals.UrlDecodePathComponent(_tags[i]);
						if( _tags[i].IndexOfAny( new char[]{'<', '>', '"'} ) > -1 )
							_tags[i] = Globals.HtmlEncode( _tags[i] );
					}
				}
				return _tags;
			}
		}

		/// <summary>
		/// Querystring url
		/// </summary>
		public string Url
		{
			get
			{
				if( _url == null )
					_url = QueryString["url"];
				return _url;
			}
		}


		/// <summary>
		/// Returns a zero-based page index based upon the PageIndex or p querystring parameters
		/// </summary>
		public int PageIndex
		{
			get
			{
				if (_pageIndex == -2)
				{
					if (this.Context != null && AjaxManager.IsCallBack && AjaxManager.CallBackMethod == "GetPage" && Globals.IsNullorEmpty(this.Context.Request.Form ["Ajax_CallBackArgument0"]) == false)
					{
						// A GetPage callback argument is one-based, for example "3" gives 2.
						// int.Parse throws on a non-numeric argument.
						_pageIndex = int.Parse (this.Context.Request.Form ["Ajax_CallBackArgument0"]) - 1;
						return _pageIndex;
					}

					// PageIndex takes priority over p, and both are one-based. "p=1" gives 0, a
					// missing value gives 0, and "p=0" gives -1.
					_pageIndex = GetIntFromQueryString("PageIndex", GetIntFromQueryString("p", -1));
					if(_pageIndex != -1)
						_pageIndex--;
					else if(_pageIndex < 0)
						_pageIndex = 0;
				}
				return _pageIndex;
			}
		}

		/// <summary>
		/// Misc text
		/// </summary>
		public string Args
		{
			get
			{
				if( _args == null )
					_args = QueryString["args"];
				return _args;

			}
		}

		private string _applicationKey;

		/// <summary>
		/// The application key of the request ("App" in the query string, else the configured
		/// override; see ApplicationKeyProvider), read on first use.
		/// </summary>
		public string ApplicationKey
		{
			get
			{
				if (_applicationKey == null)
					_applicationKey = ApplicationKeyProvider.Instance().GetKey();
				return _applicationKey;
			}
			set { _applicationKey = value; }
		}

		private int _postID = -2;
		private int _sectionID = -2;

		/// <summary>
		/// The post the request names (query string "PostID"; -1 when absent), read on first use;
		/// handlers may set it (009/004 attachment handlers, 013, 030 read and set it).
		/// </summary>
		public int PostID
		{
			get
			{
				if (_postID == -2)
					_postID = GetIntFromQueryString("PostID", -1);
				return _postID;
			}
			set { _postID = value; }
		}

		/// <summary>The post name the request names (query string "PostName"); null when absent.</summary>
		public string PostName
		{
			get { return _postName ?? (_postName = QueryString["PostName"]); }
			set { _postName = value; }
		}
		private string _postName;

		/// <summary>The category the request names (query string "CategoryID"; -1 when absent).</summary>
		public int CategoryID
		{
			get { return GetIntFromQueryString("CategoryID", -1); }
		}

		/// <summary>The group the request names (query string "GroupID"; -1 when absent); pages may set it.</summary>
		public int GroupID
		{
			get { return _groupID ?? GetIntFromQueryString("GroupID", -1); }
			set { _groupID = value; }
		}
		private int? _groupID;

		/// <summary>The post a page works on, handed to the controls that show it (null until set).</summary>
		public Post Post { get; set; }

		/// <summary>The ID of the user making the request.</summary>
		public int UserID
		{
			get { return User.UserID; }
		}

		/// <summary>
		/// The section the request names (query string "SectionID"; -1 when absent), read on first use.
		/// </summary>
		public int SectionID
		{
			get
			{
				if (_sectionID == -2)
					_sectionID = GetIntFromQueryString("SectionID", -1);
				return _sectionID;
			}
			set { _sectionID = value; }
		}

		#endregion
	}
}
