/*
 * Adapts ASP.NET profiles to the application's profile interfaces by wrapping framework profiles,
 * stored profile data and default settings in wrapper types.
 */
using System.Web.Profile;
using CommunityServer.Components;

namespace CommunityServer.ASPNet20MemberRole
{
	public class CSProfiles : IProfiles
	{
		public IProfileBase Create(string userName, bool authenticated)
		{
			// The flag tells the framework whether the named user is authenticated or anonymous.
			ProfileBase profile = ProfileBase.Create(userName, authenticated);
			return new CSProfileBase(profile);
		}

		public ProfileReader Create(ProfileData pd)
		{
			return new CSProfileReader(pd);
		}

		public CommunityServer.Components.DefaultProfile GetDefaultProfile()
		{
			return new CSDefaultProfile();
		}
	}
}
