/*
 * Link targets for EntryData's hyperlink; Nothing, its default, builds no link.
 */
using System.Web.UI;
using CommunityServer.Files.Components;
using CommunityServer.Components;
using CommunityServer.Controls;
using System.Web.UI.WebControls;

namespace CommunityServer.Files.Controls 
{
    public enum EntryLinkTo
    {
        Delete,
        Download,
        Edit,
        ViewEntry,
        Nothing
    }
}
