/*
 * Lists the media gallery posts attached to the current forum post, each as a link to its file.
 * The DataSource getter parses the post's comma-separated id attribute and caches the resolved
 * posts. Visible defaults to whether that list has any entries. BindDefaultItemContent builds one
 * MediaGalleryPostData control for each item.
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
    public class EvolutionMediaGalleryAttachmentList : CommunityServer.Controls.PreTemplatedListBase
    {
        internal List<MediaGalleryPost> _mediaGalleryPosts;

        public override object DataSource
        {
            get
            {
                // The list is built on first read; ids that fail to parse or have no matching post
                // are dropped, so "12,,abc,15" resolves at most posts 12 and 15.
                if (_mediaGalleryPosts == null)
                {
                    _mediaGalleryPosts = new List<MediaGalleryPost>();

                    ForumPost post = CSControlUtility.Instance().GetCurrent<ForumPost>(this);

                    string attachments = post.GetExtendedAttribute("AttachmentMediaGalarieIDs");
                    if (!string.IsNullOrEmpty(attachments))
                    {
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
                if (value is List<MediaGalleryPost>)
                    _mediaGalleryPosts = value as List<MediaGalleryPost>;

                else if (value == null)
                    _mediaGalleryPosts = null;

                else
                    throw new InvalidCastException("In order to use Control '" + GetType().Name + "' the value of the DataSource property ust be of Type 'System.Collections.Generic.List<MediaGalleryPost>'.");

                // After an accepted assignment the control is flagged for rebinding and told its
                // data changed, so the new list appears on the next bind.
                RequiresDataBinding = true;
                OnDataPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the visibility; null means not yet decided, so the first read computes it from the
        /// list count, and an explicit set overrides that value.
        /// </summary>
        internal bool? _v = null;
        public override bool Visible
        {
            get
            {
                if (!_v.HasValue)
                {
                    _v = ((List<MediaGalleryPost>)DataSource).Count > 0;
                }

                return _v.Value;
            }
            set
            {
                _v = value;
            }

        }
        
        protected override void BindDefaultItemContent(
            PreTemplatedListBase.ListItemTemplateListItem listItem, 
            IDataItemContainer dataItemContainer)
	    {
            // Items that are not MediaGalleryPost add nothing, and each post becomes a control
            // showing its subject and linking to its file path.
            MediaGalleryPost post = dataItemContainer.DataItem as MediaGalleryPost;
            if (post != null)
            {

                MediaGalleryPostData postData = new MediaGalleryPostData();
                postData.DataSource = post;
                postData.Text = post.Subject;
                postData.LinkTo = MediaGalleryPostLinkTo.FilePath;

                listItem.Controls.Add(postData);

            }

	    }

    }

}
