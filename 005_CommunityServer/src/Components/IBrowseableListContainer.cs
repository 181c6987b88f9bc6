/*
 * A node in a browseable list. It has an id and a name, holds items and child containers, and
 * builds and data-binds configuration controls that report choices through a selector.
 */
using System.Web.UI;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public interface IBrowseableListContainer
    {
        string ID
        { get; }

        string Name
        { get; }

        List<IBrowseableListItem> Items
        { get; }

        List<IBrowseableListContainer> Containers
        { get; }

        void CreateConfigurationControls(System.Web.UI.Control control, IBrowseableListItemSelector selector);

        void DataBindConfigurationControls();
    }
}
