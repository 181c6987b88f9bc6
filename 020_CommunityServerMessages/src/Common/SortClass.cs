/*
 * Holds one pair of sort settings: the name of the property to sort by and the direction, as the
 * components' SortOrder type.
 */
using System.ComponentModel;

using ICSComponents = CommunityServer.Components;

namespace CommunityServer.Messages.Common {
    /// <summary>
    /// Container for storing sort settings
    /// </summary>
    public class SortClass {
        private string _sortProperty;
        public string SortProperty {
            get { return _sortProperty; }
            set { _sortProperty = value; }
        }

        private ICSComponents.SortOrder _sortOrder;
        public ICSComponents.SortOrder SortOrder {
            get { return _sortOrder; }
            set { _sortOrder = value; }
        }

        /// <summary>
        /// No checks are made here, so a null or empty property name is stored exactly as given.
        /// </summary>
        public SortClass(string sortProperty, ICSComponents.SortOrder sortOrder) {
            _sortProperty = sortProperty;
            _sortOrder = sortOrder;
        }
    }
}
