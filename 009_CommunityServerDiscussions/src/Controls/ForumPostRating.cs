/*
 * Star-rating control for a forum post, shown only when the site's section rating type is star
 * rating. It takes its post from DataSource or the current page context, and keeps its details
 * options in ViewState.
 */
using System;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;
namespace CommunityServer.Discussions.Controls
{
    public class ForumPostRating : RateableContentStarRatingBase
    {
        private ForumPost _forumPost;
        #region WrappedContent pattern
        /// <summary>
        /// Lazily resolves the current forum post on first read and caches it in _forumPost.
        /// </summary>
        public override object DataSource
        {
            get
            {
                if (_forumPost == null)
                    _forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);
                return _forumPost;
            }
            // Anything that is not a ForumPost, including null, throws InvalidCastException.
            set
            {
                if (value is ForumPost)
                    _forumPost = value as ForumPost;
                else
                    throw new InvalidCastException("DataSource must be a valid ForumPost object");
            }
        }

        protected override string GetViewDetailsScript()
        {
            return ViewDetailsScript;
        }

        protected override bool GetEnableDetails()
        {
            return EnableDetails;
        }

        public virtual string ViewDetailsScript
        {
            get
            {
                // An unset ViewState entry yields an empty script name rather than null.
                string scriptName = (string)ViewState["ViewDetailsScript"];
                return scriptName ?? string.Empty;
            }
            set
            {
                ViewState["ViewDetailsScript"] = value;
            }
        }
        public virtual bool EnableDetails
        {
            get
            {
                // Details stay off until explicitly set to true.
                return (bool)(ViewState["EnableDetails"] ?? false);
            }
            set
            {
                ViewState["EnableDetails"] = value;
            }
        }

        public override bool Visible
        {
            get
            {
                // The site setting overrides the base flag: any rating type other than StarRating
                // hides the control, whatever was assigned to Visible.
                if (ForumControlUtility.Instance().GetCurrentCSContext(Page).SiteSettings.SectionRatingType != SectionRatingType.StarRating)
                {
                    return false;
                }
                return base.Visible;
            }
            set { base.Visible = value; }
        }

        #endregion
    }
}
