/*
 * SQL role provider whose application name comes from the current site's settings. It falls back
 * to the base provider's configured name when the site's name is null.
 */
using Microsoft.ScalableHosting.Security;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.MemberRole {
	public class CSRoleProvider : SqlRoleProvider, IApplicationName {
		public CSRoleProvider() {
		}

		public override string ApplicationName {
			get {
				string appname = CSContext.Current
					.SiteSettings
					.ApplicationName;

				if(appname == null)
					appname = base.ApplicationName;
				
				return appname;
			}
			set { base.ApplicationName = value; }
		}	
	}

}
