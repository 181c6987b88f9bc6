/*
 * Keeps a cached set of IP addresses read from allowableips.config in the site root, one per line,
 * and answers exact-match lookups against it.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.Caching;

using CommunityServer.Components;
using CommunityServer.Configuration;


namespace CommunityServer.Spam.Rules
{
	public class IPAllow
	{
		private Hashtable _allowed = new Hashtable();

		private IPAllow()
		{

		}

		public static IPAllow Instance()
		{
			IPAllow instance = CSCache.Get("IPAllow.UnrestrictedIPs") as IPAllow;

			if( instance == null )
			{
				instance = new IPAllow();
				string fileName = System.Web.HttpContext.Current.Server.MapPath( "~/allowableips.config" );
				if(System.IO.File.Exists(fileName ))
				{
					using (StreamReader sr = File.OpenText(fileName))
					{
						string ip = sr.ReadLine();
						// Reading stops at end of file or at the first blank or whitespace-only
						// line; lines are stored untrimmed, so IsAllowed needs the exact text.
						while(ip != null && ip.Trim().Length > 0)
						{
							instance.Add(ip);
							ip = sr.ReadLine();
						}
					}
				}
				CSCache.Max("IPAllow.UnrestrictedIPs", instance, new CacheDependency(fileName));					
			}
			return instance;
		}

		public void Add(string ip)
		{
			_allowed[ip] = ip;
		}

		public bool IsAllowed(string ip) 
		{
			return _allowed.ContainsKey(ip);
		}
	}
}
