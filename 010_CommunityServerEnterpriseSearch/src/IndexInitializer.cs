using System;
using System.Web;
using System.Runtime.Remoting;

using CommunityServer.Components;

namespace CommunityServer.Enterprise.Search
{
	public class IndexInitializer :IHttpModule
	{
		private static readonly object locker = new object();
		private static bool isLoaded=false;
		public static void Load()
		{
			if(!isLoaded)
			{
				lock(locker)
				{
					// The flag is checked again inside the lock so that two threads passing the
					// first check still register the type only once.
					if(!isLoaded)
					{
						SearchConfig sc = SearchConfig.Instance();
						if(sc.IndexPath.ToLower().StartsWith("http://"))
						{
							RemotingConfiguration.RegisterWellKnownClientType(typeof(IndexServer),sc.IndexPath);
						}
						isLoaded = true;
					}
				}
			}
		}

		#region IHttpModule Members

		public void Init(HttpApplication context)
		{
			Load();
		}

		public void Dispose()
		{
		}

		#endregion


	}
}
