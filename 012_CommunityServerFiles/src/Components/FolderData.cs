/*
 * Declares option enums for folder controls: six sort orders for folder categories, each key
 * paired with a Desc variant, and link targets for folders and groups.
 */
using System.Web.UI;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.Files.Components;
using System.Web.UI.WebControls;

namespace CommunityServer.Files.Components
{
    public enum FolderCategoriesSortBy
    {
        Name,
        NameDesc,
        MostRecentPostDate,
        MostRecentPostDateDesc,
        TotalThreads,
        TotalThreadsDesc
    }
}

namespace CommunityServer.Files.Controls
{
    /// <summary>
    /// Each link enum ends with a Nothing member.
    /// </summary>
    public enum FolderLinkTo
    {
        Rss,
        TagsHome,
        FolderHome,
        AddEntry,
        MostRecentPost,
        MostRecentPostAuthor,
        Nothing
    }



    public enum GroupLinkTo
    {
        GroupHome,
        Rss,
        Nothing
    }
}
