/*
 * An ASP.NET page class whose load handler is empty, so this page does no server-side work of its
 * own when it loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using Valbeto.DynamicConfiguration;
using Valbeto.DynamicConfiguration.Components;

namespace CommunityServer.Web.ControlPanel.Utility
{
    public class ConfigureDynamicNavigationItem : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
