/*
 * Inline editor for the categories (tags) of gallery pictures. A Gallery DataSource, resolved
 * lazily from context unless set, drives every decision: edit permission, tag link URLs and the
 * list of available tags. SaveTags acts only when the current user may edit posts in that gallery;
 * it reloads the picture, replaces its categories, saves it and expires the section's category
 * cache.
 */
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;
using System;

using System.Collections.Generic;

namespace CommunityServer.Galleries.Controls
{

    /// <summary>
    /// Gallery Engine Inline Tag/Category Editor
    /// </summary>
    public class InlineTagEditor : InlineTagEditorBase
    {
        /// <summary>
        /// Built once per instance from the gallery's categories and reused after that.
        /// </summary>
        private string[] _availableTags;
        private Gallery _gallery;
        
        protected override void SaveTags(int postID, string[] tags)
        {
            if (IsEditable())
            {
                // The picture is loaded fresh by ID, so the saved post changes only in its
                // categories.
                GalleryPost gp = GalleryPosts.GetPicture(postID);
                
                gp.Categories = tags;

                GalleryPosts.UpdatePicture(gp);
                // Expired after the update so later category reads for the section include newly
                // added names.
                PostCategories.ExpireCategoryCache(gp.SectionID);
            }
        }
        protected override string GetUrl(string tag)
        {
            // Without a gallery there is no tag browser to link to, so the URL is empty.
            if (DataSource != null)
                return GalleryUrls.Instance().TagsBrowser(DataSource.ApplicationKey, new string[] { tag });
            else
                return string.Empty;
        }
        public override bool IsEditable(Post post)
        {
            // The post is ignored; permission is checked on the gallery as a whole.
            return IsEditable();
        }

        public override bool IsEditable()
        {
            // No gallery means not editable; otherwise the current user needs Edit_Post on the
            // gallery.
            if (DataSource == null)
                return false;
            else
                return Permissions.ValidatePermissions(DataSource, Permission.Edit_Post, GalleryControlUtility.Instance().GetCurrentCSContext(Page).User);
        }

        /// <summary>
        /// Gets all of the available tags/categories in the system.
        /// Results are cached an automatically expired on save.
        /// </summary>
        /// <value>The available tags.</value>
        protected override string[] AvailableTags
        {
            get
            {
                // Stays null when no gallery is available; otherwise holds the names of all
                // categories in the gallery's section.
                if (_availableTags == null && DataSource != null)
                {
                    List<string> temp = new List<string>();
                    
                    foreach (PostCategory pc in PostCategories.GetCategories(DataSource.SectionID))
                    {
                        temp.Add(pc.Name);
                    }

                    _availableTags = temp.ToArray();
                }
                return _availableTags;
            }
        }
        protected override string[] GetTags(Post post)
        {
            GalleryPost gPost = post as GalleryPost;
            // Posts that are not GalleryPost have no tags here.
            if (gPost == null)
                return new string[0];
            
            // Categories already on the post are returned as they stand, without a lookup.
            if(gPost.Categories != null)
                return gPost.Categories;

            List<string> temp = new List<string>();

            foreach (PostCategory pc in GalleryPosts.GetPictureCategories(gPost))
            {
                    temp.Add(pc.Name);
            }
          
            return temp.ToArray();
        }
        public Gallery DataSource
        {
            get
            {

                if (this._gallery == null)
                {
                    this._gallery = GalleryControlUtility.Instance().GetCurrentGallery(this);

                }

                return _gallery;
            }
            set
            {
                // Null is rejected, although the getter can still return null when no gallery is
                // in context.
                if (value != null)
                    _gallery = value;
                else
                    throw new InvalidCastException("DataSource must be a valid Gallery object");
                
            }
        }
    }
}
