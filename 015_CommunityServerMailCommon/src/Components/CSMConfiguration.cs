/*
 * Holds the mail settings read from the CommunityServer/mailConfiguration section and its
 * receiveMail and siteUrls child sections. The constructor is private, so Instance is the only way
 * to get an object: it returns the copy held in CSCache or builds a new one from field defaults
 * plus any attributes present, then caches it. The cache entry depends on
 * CSConfiguration.CacheKey, so the next call after that entry leaves the cache rebuilds it. The
 * getters only expose fields and never reread the configuration.
 */
using System;
using System.Collections.Specialized;
using System.Web.Caching;
using System.Xml;

using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Mail.Common.Components
{
	public class CSMConfiguration
	{
		/// <summary>
		/// Defaults used when the matching attribute is absent; the queue paths name local private
		/// MSMQ queues.
		/// </summary>
		internal string _inboundQueue = "private$\\csmail_inbox";
		internal string _outboundQueue = "private$\\csmail_outbox";
		internal OutboundMode _outboundMode = OutboundMode.Smtp;
		internal string _pickupDirectory = string.Empty;
		internal string _smtpServer = "127.0.0.1";
		internal string _smtpUsername = string.Empty;
		internal string _smtpPassword = string.Empty;
		internal string _defaultEmailDomain = "127.0.0.1";
		/// <summary>
		/// Both are keyed by applicationKey and filled from "add" entries; if the same key is added
		/// twice, both values are kept, because NameValueCollection.Add appends.
		/// </summary>
		internal NameValueCollection _siteUrls = new NameValueCollection();
		internal NameValueCollection _siteHosts = new NameValueCollection();

		public OutboundMode OutboundMode
		{
			get { return _outboundMode; }
		}

		public string PickupDirectory
		{
			get { return _pickupDirectory; }
		}

		public string InboundQueue
		{
			get { return _inboundQueue; }
		}

		public string OutboundQueue
		{
			get { return _outboundQueue; }
		}

		public string SmtpServer
		{
			get { return _smtpServer; }
		}

		public string SmtpUsername
		{
			get { return _smtpUsername; }
		}

		public string SmtpPassword
		{
			get { return _smtpPassword; }
		}

		public NameValueCollection SiteUrls
		{
			get { return _siteUrls; }
		}

		public NameValueCollection SiteHosts
		{
			get { return _siteHosts; }
		}

		public string DefaultEmailDomain
		{
			get { return _defaultEmailDomain; }
		}

		private CSMConfiguration() {}

		public static CSMConfiguration Instance()
		{
			const string key = "CSMConfiguration";
			CSMConfiguration csmConfiguration = CSCache.Get(key) as CSMConfiguration;

			if(csmConfiguration == null)
			{
				XmlNode section = CSConfiguration.GetConfig().GetConfigSection ("CommunityServer/mailConfiguration");

				csmConfiguration = new CSMConfiguration();

				if(section != null)
				{
					XmlAttributeCollection attributes = section.Attributes;

					if(attributes["outboundMode"] != null)
					{
						// Parsing ignores case, and an unknown value falls back to Smtp instead of
						// throwing.
						try
						{
							csmConfiguration._outboundMode = (OutboundMode) Enum.Parse(typeof(OutboundMode), attributes["outboundMode"].Value, true);
						}
						catch
						{
							csmConfiguration._outboundMode = OutboundMode.Smtp;
						}
					}
					if(attributes["pickupDirectory"] != null)
					{
						csmConfiguration._pickupDirectory = attributes["pickupDirectory"].Value;
					}
					if(attributes["smtpServer"] != null)
					{
						csmConfiguration._smtpServer = attributes["smtpServer"].Value;
					}
					if(attributes["smtpUsername"] != null)
					{
						csmConfiguration._smtpUsername = attributes["smtpUsername"].Value;
					}
					if(attributes["smtpPassword"] != null)
					{
						csmConfiguration._smtpPassword = attributes["smtpPassword"].Value;
					}
					if(attributes["defaultEmailDomain"] != null)
					{
						csmConfiguration._defaultEmailDomain = attributes["defaultEmailDomain"].Value;
					}

				}

				// Runs even when the section is missing, so callers can append the domain directly
				// to a local part.
				if(!csmConfiguration._defaultEmailDomain.StartsWith("@"))
				{
					csmConfiguration._defaultEmailDomain = "@" + csmConfiguration._defaultEmailDomain;
				}

				// Both queue paths, the outbound one included, are read from the receiveMail child
				// section.
				section = CSConfiguration.GetConfig().GetConfigSection ("CommunityServer/mailConfiguration/receiveMail");

				if(section != null)
				{
					XmlAttributeCollection attributes = section.Attributes;

					if(attributes["inboundQueue"] != null)
					{
						csmConfiguration._inboundQueue = attributes["inboundQueue"].Value;
					}
					if(attributes["outboundQueue"] != null)
					{
						csmConfiguration._outboundQueue = attributes["outboundQueue"].Value;
					}
				}

				section = CSConfiguration.GetConfig().GetConfigSection ("CommunityServer/mailConfiguration/siteUrls");

				if(section != null)
				{
					// Entries are applied in document order, so a removeAll clears everything
					// listed above it; any child without an applicationKey attribute is skipped, a
					// removeAll included.
					foreach(XmlNode node in section.ChildNodes)
					{
						if(node.Attributes["applicationKey"] != null)
						{
							switch(node.Name)
							{
								case "add":
									if(node.Attributes["siteUrl"] != null)
									{
										csmConfiguration._siteUrls.Add(node.Attributes["applicationKey"].Value, node.Attributes["siteUrl"].Value);
									}
									if(node.Attributes["host"] != null)
									{
										csmConfiguration._siteHosts.Add(node.Attributes["applicationKey"].Value, node.Attributes["host"].Value);
									}
									break;

									// remove a specific site from the site list
									//
								case "remove":
									csmConfiguration._siteUrls.Remove(node.Attributes["applicationKey"].Value);
									csmConfiguration._siteHosts.Remove(node.Attributes["applicationKey"].Value);
									break;

									// remove all sites - this should be the first rule in the config file
									//
								case "removeAll":
									csmConfiguration._siteUrls.Clear();
									csmConfiguration._siteHosts.Clear();
									break;

								default: break;
							}
						}
					}

				}

				// The dependency is on the configuration cache key alone, not on any file;
				// removing that key also evicts this entry.
				CacheDependency dependency = new CacheDependency(null, new String[] {CSConfiguration.CacheKey});
				CSCache.Insert(key, csmConfiguration, dependency);
			}

			return csmConfiguration;
		}
	}
}
