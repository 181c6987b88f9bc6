/*
 * Obsolete toggle button that limits its DataSource to a ForumPost. When none was set, it falls
 * back to the post resolved from the surrounding page.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// A control to toggle a Post as a favorite.
    /// </summary>
    [Obsolete("ForumPostFavorites is now ForumPostFavorites and no longer supports advanced options. As of version 5.1, FavorableContentToggleButton is more flexible and styleable.", false)]
    public class ForumPostFavoriteToggleButton : FavorableContentToggleButton
    {
        private ForumPost _forumPost = null;

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public override object DataSource
        {
            get
            {
                // The lookup result is cached. If the lookup returns null, it runs again on the
                // next access.
                if (_forumPost == null)
                {
                    _forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);
                }
                return _forumPost;
            }
            set
            {
                // A null value fails the is test as well, so clearing the source also throws.
                if (value is ForumPost)
                {
                    _forumPost = value as ForumPost;
                }
                else
                {
                    throw new InvalidCastException("DataSource must be a valid ForumPost object");
                }
            }
        }
    }
}
