/*
 * Base class for tools grid controls; it exposes the hosting page as a BaseToolsPage.
 */
using CommunityServer.Components;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CommunityServer.ControlPanel.UI
{
  public class BaseToolsGridControl : BaseGridControl
  {
    public BaseToolsGridControl()
    {
    }

    #region Event Handling
    protected BaseToolsPage ToolsPage
    {
      get
      {
        // Null when the hosting page is not a BaseToolsPage.
        return (PanelPage as BaseToolsPage);
      }
    }
    #endregion
  }
}
