/*
 * Exposes values and a link for a single comment post in a media gallery. DataSource accepts only
 * posts of type Comment, and when unset it fetches the current comment feedback. GetPropertyValue
 * handles the body, points and host address itself and passes any other name to the base class.
 * GetHyperLink links either to the comment inside its parent post's page (through the hub or
 * gallery URL) or to the comment's author. For anonymous authors it can set a nofollow rel on the
 * link.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using CommunityServer.Components;
using CommunityServer.Controls;
using CommunityServer.MediaGalleries.Components;


namespace CommunityServer.MediaGalleries.Controls
{
    /// <summary>
    /// Gets data from a MediaGalleryPost that is of type MediaGalleryPostType.Comment
    /// </summary>
    public class MediaGalleryPostFeedbackData : ObjectDataBase
    {



        /// <summary>
        /// Caches the comment once set or looked up.
        /// </summary>
        private MediaGalleryPost _postComment = null;


        #region ObjectDataBase Members

        protected override object GetPropertyValue(string property)
        {
            // Property names are matched without regard to case, and "body" and "formattedbody"
            // both return the body rendered for a web control.
            if (!String.IsNullOrEmpty(property) && DataSource != null)
            {
                MediaGalleryPost p = DataSource as MediaGalleryPost;

                switch (property.ToLower())
                {
                    case "formattedbody":
                    case "body":
                        return p.RenderedBody(PostTarget.WebControl);
                    case "points":
                        return Formatter.PostPoints(p, false);
                    case "userhostaddress":
                        return Formatter.PostIPAddress(p, false);
                }
            }

            return base.GetPropertyValue(property);

        }

        protected override HyperLink GetHyperLink()
        {
            HyperLink hl = null;

            // A LinkTo of Nothing, or a missing post, makes this return null.
            if (this.LinkTo != MediaGalleryPostFeedbackLinkTo.Nothing)
            {
                MediaGalleryPost post = DataSource as MediaGalleryPost;

                if (post != null)
                {
                    // Uses the post's loaded section when present, and otherwise loads the gallery
                    // by SectionID.
                    MediaGallery mediaGallery = (MediaGallery)post.Section ?? CommunityServer.MediaGalleries.Components.MediaGalleries.GetMediaGallery(post.SectionID);
                    CSContext context = MediaGalleryControlUtility.Instance().GetCurrentCSContext(Page);

                    switch (this.LinkTo)
                    {
                        case MediaGalleryPostFeedbackLinkTo.Comment:

                            hl = new HyperLink();
                            // A gallery inside a hub is linked through the hub's key. In both
                            // cases the URL points at the parent post (ParentID), with the
                            // comment's PostID passed to ApplyUrlModification.
                            if (mediaGallery.Hub == null)
                            {
                                hl.NavigateUrl = MediaGalleryControlUtility.Instance().ApplyUrlModification(MediaGalleryUrls.Instance().ViewMediaGalleryPost(mediaGallery.ApplicationKey, post.ParentID), null, post.PostID.ToString());
                            }
                            else
                            {
                                hl.NavigateUrl = MediaGalleryControlUtility.Instance().ApplyUrlModification(MediaGalleryUrls.Instance().HubMediaGalleryPost(mediaGallery.Hub.ApplicationKey, post.ParentID), null, post.PostID.ToString());
                            }

                            break;
                        case MediaGalleryPostFeedbackLinkTo.User:

                            // A title URL takes priority. For an anonymous author with a title
                            // URL, LinkRel becomes nofollow unless it was already set in
                            // ViewState. A registered author without a title URL links to their
                            // profile, and an anonymous author without one gets no link.
                            if (post.HasTitleUrl)
                            {
                                hl = new HyperLink();
                                hl.NavigateUrl = post.TitleUrl;
                                if (post.UserID == Users.GetAnonymousUser().UserID && this.ViewState["LinkRel"] == null)
                                    this.LinkRel = "nofollow";
                            }
                            else if (post.UserID != Users.GetAnonymousUser().UserID)
                            {
                                hl = new HyperLink();
                                hl.NavigateUrl = Globals.GetSiteUrls().UserProfile(post.UserID);
                            }

                            break;
                    }
                }
            }

            return hl;
        }


        public override string LinkRel
        {
            get
            {
                // An unset LinkRel reads as an empty string.
                return (string)(this.ViewState["LinkRel"] ?? String.Empty);
            }
            set
            {
                this.ViewState["LinkRel"] = value;
            }
        }

        #endregion

        #region DataBoundControl Members

        public override object DataSource
        {
            get
            {

                if (this._postComment == null)
                {
                    this._postComment = MediaGalleryControlUtility.Instance().GetCurrentMediaGalleryPostFeedback(this);
                }

                return this._postComment;
            }
            set
            {
                // Null isn't a MediaGalleryPost, so setting null throws like any other wrong type.
                // Only comment posts are accepted.
                if (value is MediaGalleryPost)
                {
                    MediaGalleryPost gallery = value as MediaGalleryPost;

                    if (gallery.MediaGalleryPostType != MediaGalleryPostType.Comment)
                        throw new InvalidCastException("DataSource must be a valid MediaGalleryPost of type Comment");

                    this._postComment = gallery;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid MediaGalleryPost object");
            }
        }


        #endregion



        public MediaGalleryPostFeedbackLinkTo LinkTo
        {
            get
            {
                // LinkTo defaults to Nothing, so no link is built until it is set.
                return (MediaGalleryPostFeedbackLinkTo)(this.ViewState["LinkTo"] ?? MediaGalleryPostFeedbackLinkTo.Nothing);
            }
            set
            {
                this.ViewState["LinkTo"] = value;
            }
        }



    }
}
