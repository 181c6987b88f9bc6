/*
 * Bundles the community server's role, membership and profile adapters into one provider object.
 * Each adapter is created once, when the provider instance is constructed. The three overridden
 * properties hand back those same instances on every call, so callers share one CSRoles, one
 * CSMembership and one CSProfiles per provider.
 */
using System.Data.SqlClient;
using System.Configuration.Provider;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.Mail;
using System.Runtime.Serialization.Formatters.Binary;

using Microsoft.ScalableHosting.Configuration;
using Microsoft.ScalableHosting.Data.SqlClient;
using Microsoft.ScalableHosting.Utility;
using Microsoft.ScalableHosting.Caching;
using Microsoft.ScalableHosting.Security;
using Microsoft.ScalableHosting.Text;
using Microsoft.ScalableHosting.Web.Security;
using Microsoft.ScalableHosting.Profile;

using CommunityServer.Components;
using CommunityServer.Configuration;


namespace CommunityServer.MemberRole
{
	public class CSMemberRoleProfileProvider : MemberRoleProfileProvider
	{
		private CSRoles _roles = new CSRoles();
		private CSProfiles _profiles = new CSProfiles();
		private CSMembership _users = new CSMembership();
		
		public override IRoles Roles
		{
			get
			{
				return _roles;
			}
		}

		public override IMembership Members
		{
			get
			{
				return _users;
			}
		}

		public override IProfiles Profiles
		{
			get
			{
				return _profiles;
			}
		}
	}
}
