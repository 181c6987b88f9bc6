using System;
using System.Web.UI;
using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Allows access to data about IFavorableContent objects
    /// </summary>
    public class FavorableContentData : ViewableContentData
    {
        /// <summary>
        /// Cached item. It is looked up from the current request until one is found.
        /// </summary>
        private IFavorableContent _content;

        /// <summary>
        /// Gets or sets the data source object that supports the server control.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_content == null)
                    _content = CSControlUtility.Instance().GetCurrentFavorableContent(this);

                return _content;
            }
            set
            {
                if (value is IFavorableContent)
                    _content = value as IFavorableContent;
                else
                    throw new InvalidCastException("DataSource must be a valid IFavorableContent object");
            }
        }

        /// <summary>
        /// Gets the data from the property.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>The property value</returns>
        protected override object GetPropertyValue(string property)
        {
            // Only "isfavorite" is handled here, case-insensitively. Every other name, or a
            // missing source, falls through to the viewable-content properties.
            if (!string.IsNullOrEmpty(property) && DataSource != null)
            {
                IFavorableContent content = DataSource as IFavorableContent;

                switch (property.ToLower())
                {
                    case "isfavorite":
                        // The answer is per user, evaluated against the user of the current
                        // request.
                        return content.IsFavorite(CSControlUtility.Instance().GetCurrentCSContext(Page).User);
                }
            }

            return base.GetPropertyValue(property);
        }
    }
}
