/*
 * Declares key-based profile property access with Save, and a factory that builds profiles by user
 * name or from serialized ProfileData.
 */
namespace CommunityServer.Components
{
	public interface IProfileBase
	{
		object GetPropertyValue(string propertyKey);
		void SetPropertyValue(string propertyKey, object obj);
		void Save();
	}
    
    public interface IProfiles
    {
		IProfileBase Create(string userName, bool authenticated);
        ProfileReader Create(ProfileData pd);
        DefaultProfile GetDefaultProfile();
	}
}
