/*
 * Exposes the current page, context and application type, and fetches a current object by type,
 * optionally for another application.
 */
namespace CommunityServer.Components
{
	public interface IPageContext
	{
		System.Web.UI.Page CurrentPage { get; }
		CSContext CurrentCSContext { get; }
        ApplicationType CurrentApplicationType { get; }

        T GetCurrent<T>() where T : class;
        T GetCurrent<T>(CommunityServer.Components.ApplicationType applicationType) where T : class;
        
	}
}
