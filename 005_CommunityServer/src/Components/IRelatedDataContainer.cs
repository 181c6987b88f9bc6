namespace CommunityServer.Components
{
	public interface IRelatedDataContainer
	{
		/// <summary>
		/// Checks the Collection for the specified object defined by T and returns it if it exists
		/// </summary>
		bool GetCurrentRelated<T>(out T relatedObject) where T : class;
	}
}
