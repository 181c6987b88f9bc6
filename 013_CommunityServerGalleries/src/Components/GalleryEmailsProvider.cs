/*
 * Abstract base for gallery e-mails: feedback notification, tracking and send-to-friend, with two
 * ways to get a concrete instance. The static constructor creates a default instance once, from
 * the configuration provider named "GalleryEmailsProvider", and the parameterless Instance()
 * returns it. Instance(Provider) builds a provider from a given configuration entry and caches it
 * under that entry's name. If the default type cannot be created, an error page goes to the
 * current response, or a CSException is thrown when there is no request.
 */
using System;
using CommunityServer.Configuration;
using CommunityServer.Components;
using System.IO;
using System.Web;
using Valbeto.Components;

namespace CommunityServer.Galleries.Components
{
	public abstract class GalleryEmailsProvider
	{
        public static readonly string GalleryEmailsProviderName = "GalleryEmailsProvider";
        private static GalleryEmailsProvider _defaultInstance = null;

		/// <summary>
		/// Gets the current Gallery Emails Provider Instance
		/// </summary>
		public static GalleryEmailsProvider Instance()
		{
			return _defaultInstance;
		}

        /// <summary>
        /// Checks the cache by provider name first. On a miss, it creates the provider with
        /// DataProviders.Invoke and stores it with CSCache.Max, so later calls with the same name
        /// get the same object.
        /// </summary>
        public static GalleryEmailsProvider Instance(Provider dataProvider)
        {
            GalleryEmailsProvider dp = CSCache.Get(dataProvider.Name) as GalleryEmailsProvider;
            if (dp == null)
            {
                //don't expire unless we tell it too
                dp = DataProviders.Invoke(dataProvider) as GalleryEmailsProvider;
                CSCache.Max(dataProvider.Name, dp);
            }
            return dp;
        }

		/// <summary>
		/// Runs once per AppDomain, before the first static member is used, so _defaultInstance is
		/// set before either Instance method runs.
		/// </summary>
		static GalleryEmailsProvider()
		{
            CreateDefaultCommonProvider();
		}

        #region Loading the provider

        private static void CreateDefaultCommonProvider()
        {
            CSConfiguration config = CSConfiguration.GetConfig();
            Provider galleryEmailsProvider = (Provider)config.Providers[GalleryEmailsProviderName];
            // Type.GetType returns null when the configured type name cannot be resolved. That
            // leaves provider null and leads to ProviderException.
            Type t = Type.GetType(galleryEmailsProvider.Type);
            object provider = null;
            if (t != null)
            {
                provider = Activator.CreateInstance(t);
            }
            if (provider == null)
            {
                ProviderException(galleryEmailsProvider.Name);
            }
            _defaultInstance = provider as GalleryEmailsProvider;
        }

        /// <summary>
        /// Inside a web request, reads DataProvider.htm from the default language's errors folder
        /// and puts the provider name in both placeholders. It writes the page and ends the
        /// response, which stops the request. The throw is reached only without an HttpContext.
        /// </summary>
        private static void ProviderException(string providerName)
        {
            CSConfiguration config = CSConfiguration.GetConfig();
            HttpContext _context = HttpContext.Current;
            if (_context != null)
            {
                StreamReader sr = new StreamReader(_context.Server.MapPath("~/Languages/" + config.DefaultLanguage + "/errors/DataProvider.htm"));
                string sb = sr.ReadToEnd();
                sr.Close();
                sb = sb.Replace("[DATAPROVIDERCLASS]", providerName);
                sb = sb.Replace("[DATAPROVIDERASSEMBLY]", providerName);
                _context.Response.Write(sb);
                _context.Response.End();
                return;
            }
            throw new CSException(CSExceptionType.UnknownError, "Unable to load " + providerName);
        }
		
        #endregion

		/// <summary>
		/// Protected, so instances come only from concrete subclasses, such as those created by
		/// reflection above.
		/// </summary>
		protected GalleryEmailsProvider()
		{
		}

        #region Send Emails

        public abstract void GalleryFeedbackNotification(GalleryPost post, GalleryPost parent);
        public abstract void GalleryTracking(GalleryPost post, GalleryPost parent);


        public abstract void SendToFriend(
            string applicationKey,
            int categoryID,
            int pictureID,
            string to,
            string from,
            string subject,
            string body);

        #endregion
	}
}
