using System;

using CommunityServer.Configuration;
using Valbeto.Common.Components;

namespace CommunityServer.Components
{
	public class ApplicationKeyProvider
	{
        private static readonly string ApplicationKeyProviderKey = "ApplicationKeyProvider";
        private static readonly ApplicationKeyProvider apk = null;

		/// <summary>
		/// A configured provider type must load and derive from ApplicationKeyProvider, or startup
		/// throws. With no configured provider, the base class is used.
		/// </summary>
		static ApplicationKeyProvider()
		{
			// Read the configuration specific information for this provider
			CSConfiguration config = CSConfiguration.GetConfig();

			// Look for an ApplicationKey provider in the config file.  If there isn't one, use our own.
			Provider p = config.Providers[ApplicationKeyProviderKey] as Provider;

			if (p != null)
			{
				if (Globals.IsNullorEmpty(p.Type))
					throw new Exception("ApplicationKeyProvider provider found, but no type attribute was specified");
 
				Type type = Type.GetType(p.Type);
				if (type == null)
					throw new Exception(String.Format("ApplicationKey Provider Type {0} could not be loaded", p.Type));
				apk = Activator.CreateInstance(type) as ApplicationKeyProvider;
				if (apk == null)
					throw new Exception("ApplicationKeyProvider could not be loaded from the type " + p.Type);
			}

            // if we still don't have an instance, create one
            if (apk == null)
                apk = new ApplicationKeyProvider();
		}

        public static ApplicationKeyProvider Instance()
        {
            return apk;
        }

        /// <summary>
		/// Return the APPLICATION ID
		/// </summary>
        public virtual string GetKey()
        {
            CSContext csContext = CSContext.Current;

            // The "App" query value wins, URL-encoded. When it is absent or empty, the configured
            // override is used instead.
            string appKey = Globals.UrlEncode(csContext.QueryString["App"]);

            if (Globals.IsNullorEmpty(appKey))
                appKey = csContext.Config.ApplicationKeyOverride;

            return appKey;
        }
	}
}
