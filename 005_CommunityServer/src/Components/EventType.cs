/*
 * Event levels, numbered in declared order: information, warning, error and debug.
 */
namespace CommunityServer.Components
{
	public enum EventType 
	{
		Information, 
		Warning, 
		Error,
		Debug
	}
}
