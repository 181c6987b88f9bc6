/*
 * Receives callbacks from browseable list controls: focusing or selecting an item, showing a
 * message or an error, and refreshing.
 */
namespace CommunityServer.Components
{
    /// <summary>
    /// Summary description for IBrowsableListItemSelector.
    /// </summary>
    public interface IBrowseableListItemSelector
    {
        void FocusBrowseableListItem(IBrowseableListItem item);

        void SelectBrowseableListItem(IBrowseableListItem item);

        void DisplayMessage(string message, bool isError);

        void Refresh();
    }
}
