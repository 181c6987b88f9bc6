using System;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	/// <summary>
	/// Creates the single instance of a provider: the type configured under the name in the
	/// providers of communityserver.config, else the default type. Null when neither is there.
	/// </summary>
	public sealed class SingletonProviderHelper
	{
		private SingletonProviderHelper()
		{
		}

		public static object LoadInstance(string providerName, Type defaultType)
		{
			Provider provider = CSConfiguration.GetConfig().Providers[providerName] as Provider;
			if (provider != null && !Globals.IsNullorEmpty(provider.Type))
			{
				Type type = Type.GetType(provider.Type);
				if (type == null)
					throw new CSException(CSExceptionType.UnKnownProvider, "The provider type " + provider.Type + " of " + providerName + " could not be loaded.");
				return Activator.CreateInstance(type);
			}

			return defaultType == null ? null : Activator.CreateInstance(defaultType);
		}
	}
}
