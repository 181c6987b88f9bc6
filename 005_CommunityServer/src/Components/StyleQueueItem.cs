/*
 * Pairs a style tag string with a StyleRelativePosition, both set by the constructor.
 */
namespace CommunityServer.Components
{
	public class StyleQueueItem
	{
		public StyleRelativePosition Position;
		public string StyleTag;

		public StyleQueueItem(string styleTag, StyleRelativePosition position)
		{
			StyleTag = styleTag;
			Position = position;
		}
	}
	
}
