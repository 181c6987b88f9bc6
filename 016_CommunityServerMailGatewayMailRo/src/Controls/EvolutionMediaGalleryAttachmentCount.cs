/*
 * Shows how many media gallery posts are attached to the current forum post. The DataSource getter
 * reads the post's comma-separated id attribute, resolves each id to a media gallery post and
 * caches the result. BindDefaultContent then writes the count when it is above zero.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer;
using CommunityServer.Discussions.Components;
using CommunityServer.MediaGalleries.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Controls;

namespace CommunityServer.MailGateway.MailRoom.Controls
{
    public class EvolutionMediaGalleryAttachmentCount : CommunityServer.Controls.PreTemplatedWrappedContentBase
    {
        internal List<MediaGalleryPost> _mediaGalleryPosts;

        public override object DataSource
        {
            get
            {
                // The list is built once and cached, and setting DataSource to null makes the next
                // read rebuild it.
                if (_mediaGalleryPosts == null)
                {
                    _mediaGalleryPosts = new List<MediaGalleryPost>();

                    ForumPost post = CSControlUtility.Instance().GetCurrent<ForumPost>(this);

                    string attachments = post.GetExtendedAttribute("AttachmentMediaGalarieIDs");
                    if (!string.IsNullOrEmpty(attachments))
                    {
                        // Entries that don't parse as integers or have no matching post are
                        // skipped, so "4,x,9" yields at most two posts.
                        string[] ids = attachments.Split(',');

                        int currentID;
                        MediaGalleryPost currentPost;

                        foreach (string id in ids)
                        {
                            if(int.TryParse(id, out currentID))
                            {
                                currentPost = MediaGalleryPosts.GetMediaGalleryPost(currentID);
                                if (currentPost != null)
                                    _mediaGalleryPosts.Add(currentPost);
                            }

                        }

                   
                    }

                }

                return _mediaGalleryPosts;
            }
            set
            {
                // A list or null is accepted, and any other type throws InvalidCastException.
                if (value is List<MediaGalleryPost>)
                    _mediaGalleryPosts = value as List<MediaGalleryPost>;

                else if (value == null)
                    _mediaGalleryPosts = null;

                else
                    throw new InvalidCastException("In order to use Control '" + GetType().Name + "' the value of the DataSource property ust be of Type 'System.Collections.Generic.List<MediaGalleryPost>'.");
            }
        }

        protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
        {
            List<MediaGalleryPost> posts = DataSource as List<MediaGalleryPost>;
            // Nothing is rendered for zero attachments, and three posts render "3 attachments
            // found" followed by a line break.
            if (posts.Count > 0)
                control.Controls.Add(new LiteralControl(posts.Count + " attachments found<br />"));
        }

    
    }

}
