/*
 * Bundles a gallery, one of its posts, a file name and a set of image settings into one mutable
 * holder. The parameterless constructor leaves all four null. The four-argument constructor sets
 * them at once. Each property reads or replaces its field without any checks.
 */
namespace CommunityServer.Galleries.Components
{
    public class RebuildItem
    {
        private Gallery gallery;
        private GalleryPost galleryPost;
        private string filename;
        private GalleryImageSettings settings;

        public RebuildItem()
        {
        }

        /// <summary>
        /// Stores the references exactly as given; no argument is checked, so nulls pass straight
        /// through.
        /// </summary>
        public RebuildItem(Gallery gallery, GalleryPost galleryPost, string filename, GalleryImageSettings settings)
        {
            this.gallery = gallery;
            this.galleryPost = galleryPost;
            this.filename = filename;
            this.settings = settings;
        }

        public Gallery Gallery
        {
            get { return gallery; }
            set { gallery = value; }
        }

        public GalleryPost GalleryPost
        {
            get { return galleryPost; }
            set { galleryPost = value; }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public GalleryImageSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
    }
}
