namespace CommunityServer.Components
{
	/// <summary>
	/// Read access to a user's profile values from stored ProfileData, without loading the
	/// profile through the membership system. The profile provider supplies the concrete reader.
	/// </summary>
	public abstract class ProfileReader
	{
		private ProfileData profileData;

		protected ProfileReader(ProfileData pd)
		{
			profileData = pd;
		}

		public ProfileData ProfileData
		{
			get { return profileData; }
		}

		public abstract object GetPropertyValue(string propertyName);
	}
}
