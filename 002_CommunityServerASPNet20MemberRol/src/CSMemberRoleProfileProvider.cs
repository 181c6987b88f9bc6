/*
 * Hands CommunityServer one roles object, one membership object and one profiles object, each
 * created when this provider is constructed and returned unchanged by the matching property on
 * every call.
 */
using System.Web;
using System.Web.Configuration;
using System.Web.Profile;
using CommunityServer.Components;
using System.Security.Permissions;


namespace CommunityServer.ASPNet20MemberRole {
	public class CSMemberRoleProfileProvider : MemberRoleProfileProvider {

		public override IRoles Roles
		{
			get { return this._roles; }
		}

		public override IMembership Members
		{
			get { return this._users; }
		}


		public override IProfiles Profiles
		{
			get  { return this._profiles; }
		}


		private CSRoles _roles = new CSRoles();
		private CSProfiles _profiles = new CSProfiles();
		private CSMembership _users = new CSMembership();
		

		public CSMemberRoleProfileProvider() {}

	}
}
