using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class ValueContent : ValueSelectedContentContent
    {
        /// <summary>
        /// Gets/sets the value associated with this content.
        /// </summary>
        public string Value { get { return ((string)ViewState["Value"]) ?? string.Empty; } set { ViewState["Value"] = value; } }

    }
}
