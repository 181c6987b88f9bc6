using System.Xml;
using CommunityServer.Components;

namespace CommunityServer.MediaGalleries.Components
{
    /// <summary>
    /// Holds the media gallery part of a theme: the view types the theme offers and its media size
    /// settings.
    /// </summary>
    public class MediaGalleryThemeConfiguration
    {
        private System.Collections.Generic.List<MediaGalleryViewType> _viewTypes;
        private CommunityServer.Components.MediaSizeThemeConfiguration _mediaSize;

        /// <summary>
        /// MediaGalleryThemeConfiguration Construtor
        /// </summary>
        public MediaGalleryThemeConfiguration()
        {
            _viewTypes = new System.Collections.Generic.List<MediaGalleryViewType>();
        }

        /// <summary>
        /// MediaGalleryThemeConfiguration Construtor
        /// </summary>
        /// <param name="node">The XmlNode to build the configuration data from.</param>
        public MediaGalleryThemeConfiguration(XmlNode node)
        {
            _viewTypes = new System.Collections.Generic.List<MediaGalleryViewType>();

            // get the View Types
            XmlNode viewTypesNode = node.SelectSingleNode("MediaGalleries/ViewTypes");
            if (viewTypesNode is XmlNode)
            {
                foreach (XmlNode n in viewTypesNode.ChildNodes)
                {
                    // A missing attribute becomes an empty string. Nodes without a name are
                    // skipped entirely.
                    string name = (n.Attributes["name"] == null) ? string.Empty : n.Attributes["name"].Value;
                    string text = (n.Attributes["text"] == null) ? string.Empty : n.Attributes["text"].Value;
                    string resourceName = (n.Attributes["resourceName"] == null) ? string.Empty : n.Attributes["resourceName"].Value;
                    string resourceFile = (n.Attributes["resourceFile"] == null) ? string.Empty : n.Attributes["resourceFile"].Value;
                    // Only the literal "true" marks a default, compared case-insensitively, so
                    // "TRUE" also counts.
                    bool isDefault = (n.Attributes["default"] != null) && (string.Compare(n.Attributes["default"].Value, "true", true) == 0);

                    if (!string.IsNullOrEmpty(name))
                    {
                        _viewTypes.Add(new MediaGalleryViewType(name, text, resourceName, resourceFile, isDefault));
                    }
                }
            }

            // get the MediaSize
            XmlNode mediaSizeNode = node.SelectSingleNode("MediaGalleries/MediaSize");
            // _mediaSize stays null when the theme has no MediaSize node.
            if (mediaSizeNode is XmlNode)
            {
                _mediaSize = new CommunityServer.Components.MediaSizeThemeConfiguration(mediaSizeNode);
            }
        }

        /// <summary>
        /// Gets the MediaSize configuration for the Media Gallery.
        /// </summary>
        /// <value>The <see cref="CommunityServer.Components.MediaSizeThemeConfiguration"/> of the Media Gallery.</value>
        public CommunityServer.Components.MediaSizeThemeConfiguration MediaSize
        {
            get { return _mediaSize; }
        }

        /// <summary>
        /// Indicates whether the view type is supported by the theme.
        /// </summary>
        /// <param name="viewType">The name of the view type's filename found in the XML Theme descriptor.</param>
        /// <returns>Returns <c>true</c> if the view type is valid in the XML Theme descriptor.</returns>
        public bool IsValidMediaGalleryViewType(string viewType)
        {
            foreach (MediaGalleryViewType galleryViewType in this.MediaGalleryViewTypes)
            {
                // The name comparison is ordinal and case-sensitive, so "Grid" does not match
                // "grid".
                if (galleryViewType.Name == viewType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the all Media Gallery view types defined in the config file.
        /// </summary>
        /// <value>The media gallery view types.</value>
        public System.Collections.Generic.List<MediaGalleryViewType> MediaGalleryViewTypes
        {
            get
            {
                return _viewTypes;
            }
        }

        /// <summary>
        /// Gets the default Media Gallery view type when multiple view types are available, or the only view type defined
        /// in the Theme XML file if only one view type is defined.
        /// </summary>
        /// <value>The default media gallery view type.</value>
        public MediaGalleryViewType DefaultMediaGalleryViewType
        {
            get
            {
                // The first type flagged as default wins. With none flagged, the first listed type
                // is used, and an empty list gives null.
                if (this.MediaGalleryViewTypes.Count > 0)
                {
                    foreach (MediaGalleryViewType galleryViewType in this.MediaGalleryViewTypes)
                    {
                        if (galleryViewType.IsDefault)
                        {
                            return galleryViewType;
                        }
                    }
                    return this.MediaGalleryViewTypes[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the theme supports more than one Media Gallery view type.
        /// </summary>
        /// <value><c>true</c> if supports view types; otherwise, <c>false</c>.</value>
        public bool SupportsViewTypes
        {
            get
            {
                // At least two types are needed. A theme with exactly one type reports false, so a
                // stored ViewMode is ignored.
                return this.MediaGalleryViewTypes != null && this.MediaGalleryViewTypes.Count > 1;
            }
        }

        /// <summary>
        /// Gets the ThemeConfiguration instance for the current theme.
        /// </summary>
        /// <returns></returns>
        public static MediaGalleryThemeConfiguration Instance()
        {
            object value;
            // When the theme has no media gallery entry, an empty configuration is returned. It
            // has no view types and a null MediaSize.
            CSContext.Current.SiteThemeData.ThemeConfiguration.ApplicationConfiguration.TryGetValue(ApplicationType.MediaGallery, out value);
            MediaGalleryThemeConfiguration themeConfig = value as MediaGalleryThemeConfiguration;
            return themeConfig == null ? new MediaGalleryThemeConfiguration() : themeConfig;
        }
    }
}
