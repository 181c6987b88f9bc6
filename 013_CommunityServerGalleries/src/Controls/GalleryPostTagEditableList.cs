using System;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{

    /// <summary>
    /// Editable list of categories/tags for gallery posts.
    /// </summary>
    public class GalleryPostTagEditableList : PostTagEditableListBase
    {
        /// <summary>
        /// Cached after the first get, so the current post is looked up at most once per control
        /// instance unless DataSource is set explicitly.
        /// </summary>
        private GalleryPost _galleryPost;
        
        /// <summary>
        /// Since the gallery is almost always in context
        /// try to reference the implicitly active gallery.
        /// </summary>
        public override object DataSource
        {
            get
            {
                // Falls back to the post in the current context only when none was assigned; it
                // may still be null if the context holds no post.
                if (this._galleryPost == null)
                {
                    this._galleryPost = GalleryControlUtility.Instance().GetCurrentGalleryPost(this);
                }
                return _galleryPost;
            }
            set
            {
                if (value is GalleryPost)
                {
                    GalleryPost post = value as GalleryPost;
                    // Only image posts are accepted; any other post type throws rather than being
                    // silently ignored.
                    if (post.GalleryPostType != GalleryPostType.Image)
                        throw new InvalidCastException("DataSource must be a valid GalleryPost of type Image");
                    else
                        _galleryPost = post;
                }
                else
                {
                    // Null also lands here, because "is" is false for null, so the setter never
                    // clears the cached post.
                    throw new InvalidCastException("DataSource must be a valid GalleryPost object");
                }   
            }
        }

        /// <summary>
        /// Gets the inline tag editor.
        /// </summary>
        /// <returns>InlineTagEditor.</returns>
        protected override InlineTagEditorBase GetInlineTagEditor()
        {            
            return new InlineTagEditor();
        }

        /// <summary>
        /// Configures the inline tag editor.
        /// </summary>
        /// <param name="inlineTagEditor">The inline tag editor.</param>
        /// <param name="sectionID">The section ID.</param>
        protected override void ConfigureInlineTagEditor(InlineTagEditorBase inlineTagEditor, int sectionID)
        {
            // Editors of any other type are left unconfigured and keep resolving their gallery
            // from the current context.
            if (inlineTagEditor is InlineTagEditor)
                ((InlineTagEditor)inlineTagEditor).DataSource = CommunityServer.Galleries.Galleries.GetGallery(sectionID);
        }
    }
}
