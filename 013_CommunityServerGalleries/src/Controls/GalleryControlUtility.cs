/*
 * Finds the gallery objects a control is displaying by walking up its chain of data containers
 * and, failing that, reading the page context. Each lookup checks one container at a time in a
 * fixed order of data types, and the first match returns. GetCurrentGroup resolves posts and
 * galleries to their group through GalleryGroups.GetGroup. One shared instance is created by the
 * static constructor and returned by Instance.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Galleries.Components;

namespace CommunityServer.Galleries.Controls
{
    public class GalleryControlUtility :CSControlUtility
    {
        private static GalleryControlUtility _galleryControlUtility;

        /// <summary>
        /// Runs once, before Instance is first called, so every caller gets the same object.
        /// </summary>
        static GalleryControlUtility()
        {
            _galleryControlUtility = new GalleryControlUtility();
        }

        /// <summary>
        /// Protected: only this type and derived types can construct it.
        /// </summary>
        protected GalleryControlUtility()
        {
        }

        public static GalleryControlUtility Instance()
        {
            return _galleryControlUtility;
        }

        /// <summary>
        /// Returns the nearest image post. A container holding a non-image GalleryPost, such as a
        /// comment, does not stop the walk, which goes on to the IndexPost check and then the
        /// parent container. If no container yields an image, the page's current Post is used when
        /// it is a gallery image; otherwise null.
        /// </summary>
        public virtual GalleryPost GetCurrentGalleryPost( System.Web.UI.Control currentControl )
        {
            CSControlUtility.DataContainer container = GetParentDataContainer(currentControl);
            while (container != null)
            {
                if( container.Get<GalleryPost>() != null )
                {
                    GalleryPost dataItem = container.Get<GalleryPost>();
                    if (dataItem.GalleryPostType == GalleryPostType.Image)
                    {
                        return dataItem;
                    }
                }
                if( container.Get<IndexPost>() != null )
                {
                    IndexPost indexPost = container.Get<IndexPost>();
                    // Index entries carry only an ID, so the full post is loaded and must also be
                    // an image.
                    if( indexPost.ApplicationType == ApplicationType.Gallery )
                    {
                        GalleryPost post = GalleryPosts.GetPicture( indexPost.PostID );
                        if( post != null )
                        {
                            if( post.GalleryPostType == GalleryPostType.Image )
                            {
                                return post;
                            }
                        }
                    }
                }

                container = GetParentDataContainer(container.Control);
            }
            GalleryPost inPost = GetPageContext(currentControl.Page).GetCurrent<Post>() as GalleryPost;
            if (inPost != null)
            {
                if (inPost.GalleryPostType == GalleryPostType.Image)
                {
                    return inPost;
                }
            }

            return null;
        }


        /// <summary>
        /// Mirrors GetCurrentGalleryPost for comments and trackbacks; image posts are passed over,
        /// and IndexPost entries are not considered.
        /// </summary>
        public virtual GalleryPost GetCurrentGalleryPostFeedback(System.Web.UI.Control currentControl)
        {
            CSControlUtility.DataContainer container = GetParentDataContainer(currentControl);
            while (container != null)
            {
                if (container.Get<GalleryPost>() != null)
                {
                    GalleryPost dataItem = container.Get<GalleryPost>();
                    if (dataItem.GalleryPostType == GalleryPostType.Comment || dataItem.GalleryPostType == GalleryPostType.Trackback)
                    {
                        return dataItem;
                    }
                }
                container = GetParentDataContainer(container.Control);
            }

            GalleryPost inPost = GetPageContext(currentControl.Page).GetCurrent<Post>() as GalleryPost;
            if (inPost != null)
            {
                if (inPost.GalleryPostType == GalleryPostType.Comment || inPost.GalleryPostType == GalleryPostType.Trackback)
                {
                    return inPost;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the post lookups, the first container holding a Gallery, a GalleryPost, a gallery
        /// IndexPost or a PostCategory ends the walk, so this order decides which wins when a
        /// container holds several.
        /// </summary>
        public virtual Gallery GetCurrentGallery(System.Web.UI.Control currentControl)
        {
            CSControlUtility.DataContainer  container = GetParentDataContainer( currentControl );
            while( container != null )
            {
                if( container.Get<Gallery>() != null )
                {
                    return container.Get<Gallery>();
                }
                if (container.Get<GalleryPost>() != null)
                {
                    GalleryPost post = container.Get<GalleryPost>();
                    // A post whose Section is not a Gallery is resolved by its SectionID instead.
                    if (post.Section != null && post.Section as Gallery != null)
                        return post.Section as Gallery;
                    else
                        return CommunityServer.Galleries.Galleries.GetGallery( post.SectionID );
                }
                if( container.Get<IndexPost>() != null )
                {
                    IndexPost post = container.Get<IndexPost>();
                    if( post.ApplicationType == ApplicationType.Gallery )
                    {
                        return CommunityServer.Galleries.Galleries.GetGallery( post.SectionName );
                    }
                }
                if( container.Get<PostCategory>() != null )
                {
                    PostCategory post = container.Get<PostCategory>();
                    // Categories resolve by SectionID without any application type check.
                    return CommunityServer.Galleries.Galleries.GetGallery( post.SectionID );
                }

                container = GetParentDataContainer( container.Control );
            }

            Gallery gallery = GetPageContext(currentControl.Page).GetCurrent<Section>() as Gallery;
            // Falls back to the configured default application key when the page has no gallery
            // section.
            if ( gallery == null && !String.IsNullOrEmpty(GalleryConfiguration.Instance().DefautApplicationKey) )
            {
                gallery = CommunityServer.Galleries.Galleries.GetGallery( GalleryConfiguration.Instance().DefautApplicationKey );
            }

            return gallery;
        }

        /// <summary>
        /// Checks, per container, a gallery Group, then a GalleryPost's gallery, then a gallery
        /// IndexPost, then a Gallery; non-gallery groups and index posts are skipped and the walk
        /// continues.
        /// </summary>
        public override Group GetCurrentGroup(System.Web.UI.Control currentControl)
        {
            CSControlUtility.DataContainer container = GetParentDataContainer(currentControl);

            while (container != null)
            {
                if (container.Get<Group>() != null)
                {
                    Group group = container.Get<Group>();
                    if (group.ApplicationType == ApplicationType.Gallery)
                        return group;
                }
                if (container.Get<GalleryPost>() != null)
                {
                    GalleryPost post = container.Get<GalleryPost>();
                    Gallery section;
                    if (post.Section != null && post.Section as Gallery != null)
                        section = post.Section as Gallery;
                    else
                        section = CommunityServer.Galleries.Galleries.GetGallery(post.SectionID);
                    // Cacheable true and ignorePermissions false mean the group must have a
                    // gallery from GetGalleriesByGroupID and survive HideGroups; otherwise null is
                    // returned even though the post was found.
                    return GalleryGroups.GetGroup(section.GroupID, true, false, false);
                }
                if (container.Get<IndexPost>() != null)
                {
                    IndexPost post = container.Get<IndexPost>();
                    if (post.ApplicationType == ApplicationType.Gallery)
                    { return GalleryGroups.GetGroup(post.GroupID, true, false, false); }
                }
                if (container.Get<Gallery>() != null)
                {
                    Gallery gallery = container.Get<Gallery>();
                    return GalleryGroups.GetGroup(gallery.GroupID, true, false, false); 
                }
                container = GetParentDataContainer(container.Control);
            }

            // Last resort: the page's current group, used only if it belongs to galleries.
            Group group2 = GetPageContext(currentControl.Page).GetCurrent<Group>();
            if (group2 != null && group2.ApplicationType == ApplicationType.Gallery)
                return group2;
            else
                return null;
        }
    }
}
