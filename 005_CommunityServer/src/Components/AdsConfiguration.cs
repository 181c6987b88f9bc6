/*
 * Loads the ads section of the application configuration and decides whether ads are shown.
 * Instance returns the shared configuration object, cached unless the caller passes false.
 * Initialize reads a semicolon-separated role list and an inline-control flag from the section
 * node. DisplayAd returns false when the application is disabled and true when no roles are
 * configured; otherwise it hides ads from users whom IsInRoles matches against that list.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using System.Security.Permissions;

namespace CommunityServer.Components
{
	public class AdsConfiguration : ApplicationConfiguration
	{

		private string[] _roles;
		private bool _allowInLine;
		private static readonly Type thisType = typeof(AdsConfiguration);

		public AdsConfiguration()
		{
		}


		public static AdsConfiguration Instance()
		{
			return Instance(true);
		}

		public static AdsConfiguration Instance(bool useCache)
		{
			return ApplicationConfiguration.Instance(thisType, useCache) as AdsConfiguration;
		}

        public string[] Roles
        {
            get { return _roles; }
            set { _roles = value; }
            
        }

		protected override void Initialize(XmlNode node)
		{
			base.Initialize (node);
			if(node != null)
			{
				XmlAttribute att = node.Attributes["roles"];
				if(att != null)
				{
					// String.Split keeps empty entries, so "a;;b" yields three roles, one of them
					// an empty string.
					this.Roles = att.Value.Split(new char[] { ';' });
				}
				
				XmlAttribute childAtt = node.Attributes["children"];
				if(childAtt != null)
				{
					// bool.Parse accepts only "true" or "false", in any letter case, and throws
					// FormatException on any other value.
					AllowInlineControl = bool.Parse(childAtt.Value);
					
				}

			}
		}

		public bool AllowInlineControl
		{
			get { return _allowInLine; }
			set { _allowInLine = value; }
		}



		protected override string ConfigSection
		{
			get { return "CommunityServer/Ads";	}
		}

		
		public override ApplicationType ApplicationType
		{
			get { return ApplicationType.Ads; }
		}

		public static bool DisplayAd()
		{
			return DisplayAd(CSContext.Current.User);
		}

        public static bool DisplayAd(User user)
		{
			AdsConfiguration acfg = AdsConfiguration.Instance();
            if (!acfg.Enabled)
            {
                return false;
            }

			// A missing or empty role list means no one is exempt, so every user sees ads.
			if (acfg.Roles == null || acfg.Roles.Length == 0)
			{
				return true;
			}

            return !user.IsInRoles(acfg.Roles);
		}

		public override bool IsAggregatePublicOnly
		{
			get
			{
				return false;
			}
			set{}
		}


	}

}
