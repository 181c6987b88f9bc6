/*
 * Page context for group-space admin pages: it reports GroupSpace as the current application type
 * and resolves every GetCurrent lookup through the base context, scoped to GroupSpace.
 */
using System.Web;
using System.Web.UI;
using CommunityServer.ControlPanel.UI;
using CommunityServer.Components;

namespace CommunityServerWeb.ControlPanel.UI
{
  public class CPHubAdminPageContext : CPPageContext
  {
    public CPHubAdminPageContext(Page page)
        : base(page)
    { }

    public override ApplicationType CurrentApplicationType
    {
      get { return ApplicationType.GroupSpace; }
    }

    public override T GetCurrent<T>()
    {
      return base.GetCurrent<T>(ApplicationType.GroupSpace);
    }
  }
}
