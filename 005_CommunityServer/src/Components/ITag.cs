namespace CommunityServer.Components
{
	/// <summary>
	/// Core CS ITag interface
	/// </summary>
	public interface ITag
	{
		/// <summary>
		/// Count of content items carrying this tag; read-only through this contract.
		/// </summary>
		int RelatedContentCount {get;}

		string Name {get;}
	}
}
