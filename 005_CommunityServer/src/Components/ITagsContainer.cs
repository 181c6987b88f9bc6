using System.Collections.ObjectModel;

namespace CommunityServer.Components
{
	/// <summary>
	/// ITagContainer provides access to tags at the container level
	/// 
	/// Used on a community (to provide tags at a community site level) or on a category level
	/// allowing access to that specific categories tags.
	/// </summary>
	public interface ITagsContainer : IContentContainer
	{
		/// <summary>
		/// Get's all of the tags for a specified container
		/// </summary>
		Collection<ITag> GetTags();

		/// <summary>
		/// Gets a collection of tags associated with the container (e.g. the community) that
		/// are also associated with the tag names specified in the Tags string collection
		/// 
		/// For example if you had a string[] collection with "C#" and "Web Components" for a given community this 
		/// would return a collection of all the tags in that community that matched any content tagged with
		/// "C#" or "Web Commponets"
		/// </summary>
		Collection<ITag> GetTags(string[] filterTags);

		/// <summary>
		/// Gets all of the posts that are tagged with any of the filter values
		/// </summary>
		PagedSet<ITaggableContent> GetTaggedContent(string[] filterTags, bool logicallyOrTags, int pageIndex, int pageSize);
	}
}
