namespace CommunityServer.Components
{
	/// <summary>
	/// The default values of the profile properties, used for users without a stored profile. The
	/// profile provider supplies the concrete class.
	/// </summary>
	public abstract class DefaultProfile
	{
		public abstract object GetPropertyValue(string propertyKey);
	}
}
