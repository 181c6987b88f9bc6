/*
 * A profile that answers every property lookup with the default value configured for that profile
 * property.
 */
using CommunityServer.Components;
using Microsoft.ScalableHosting.Profile;

namespace CommunityServer.MemberRole {
	public class CSDefaultProfile : DefaultProfile {
		
		public override object GetPropertyValue(string propertyKey) {
			return ProfileBase.Properties[propertyKey].DefaultValue;
		}
		
	}
}
