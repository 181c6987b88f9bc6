/*
 * SQL membership provider whose application name follows the current site's settings, so each site
 * works with its own members. The base provider's name is used only when the site's name is null.
 */
using Microsoft.ScalableHosting.Security;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.MemberRole {
	/// <summary>
	/// Summary description for CSMembershipProvider.
	/// </summary>
	public class CSMembershipProvider : SqlMembershipProvider, IApplicationName {
		public CSMembershipProvider() {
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
