/*
 * Immutable description of one gallery view type from a theme descriptor: its name, display text,
 * resource name and file, and whether it is the theme's default. MediaGalleryThemeConfiguration
 * builds these objects from theme XML.
 */
namespace CommunityServer.MediaGalleries.Components
{
    public class MediaGalleryViewType
    {
        private string _name;
        private string _text;
        private string _resourceName;
        private string _resourceFile;
        private bool _isDefault;

        public MediaGalleryViewType(string name, string text, string resourceName, string resourceFile, bool isDefault)
        {
            _name = name;
            _text = text;
            _resourceName = resourceName;
            _resourceFile = resourceFile;
            _isDefault = isDefault;
        }

        /// <summary>
        /// IsValidMediaGalleryViewType compares this name with a gallery's stored view mode using
        /// exact, case-sensitive equality.
        /// </summary>
        public string Name
        {
            get {return _name;}
        }

        public string Text
        {
            get { return _text; }
        }

        public string ResourceName
        {
            get { return _resourceName; }
        }

        public string ResourceFile
        {
            get { return _resourceFile; }
        }

        /// <summary>
        /// The first view type with this flag set becomes the theme default; if none has it, the
        /// first in the list does.
        /// </summary>
        public bool IsDefault
        {
            get { return _isDefault;}
        }

    }
}
