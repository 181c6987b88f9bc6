/*
 * Per-application hook that formats each search result row of its ApplicationType.
 */
namespace CommunityServer.Components.SearchBarrel
{
	public abstract class BarrelItem
	{
		public abstract void Format(IndexPost post);
		public abstract ApplicationType ApplicationType	{ get; }
	}
}
