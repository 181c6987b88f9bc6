/*
 * Factory for profile objects: it wraps a created ProfileBase in CSProfileBase, builds a
 * CSProfileReader over raw profile data, and returns a new CSDefaultProfile on every request.
 */
using CommunityServer.Components;

using Microsoft.ScalableHosting.Profile;


namespace CommunityServer.MemberRole {
	public class CSProfiles : IProfiles {

		public IProfileBase Create(string userName, bool authenticated) 
		{
			ProfileBase pb = ProfileBase.Create(userName, authenticated);
			return new CSProfileBase(pb);
		}

		public ProfileReader Create(ProfileData pd)
		{
			return new CSProfileReader(pd);
		}
		
		public DefaultProfile GetDefaultProfile()
		{
			return new CSDefaultProfile();
		}
		
	}
}
