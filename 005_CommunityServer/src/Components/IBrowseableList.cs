using System.Collections.Specialized;
using System.Collections.Generic;

namespace CommunityServer.Components
{
    public interface IBrowseableList
    {
        /// <summary>
        /// Gets the name of the BrowseableList
        /// </summary>
        string Name
        { get; }

        /// <summary>
        /// Gets a collection of all the containers that belong to a BrowseableList
        /// </summary>
        List<IBrowseableListContainer> Containers
        { get; }

        /// <summary>
        /// Finds a node by list key; the return type is object, so callers cast it.
        /// </summary>
        object GetNode(string listKey);

        /// <summary>
        /// Gives the keys along the path to the node with the given key.
        /// </summary>
        StringCollection GetPathToNode(string listKey);

        /// <summary>
        /// Gets whether or not to display a BrowseableList.
        /// Allows the list to be hidden from administrators.
        /// Not doing this would also allow administrators to publish to the list
        /// </summary>
        bool Enabled
        { get; }
    }
}
