/*
 * Marker for the fallback option shown when no ValueContent value matches.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    public class DefaultContent : ValueSelectedContentContent
    {
    }
}
