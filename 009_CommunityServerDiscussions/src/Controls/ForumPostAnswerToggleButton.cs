/*
 * Shows a Yes/No toggle for whether a forum post is marked as the answer, and flips the Answer
 * flag in the post's PostStatus when toggled. IsOn reads the flag once per instance and caches it.
 * Setting IsOn reloads the post, checks that the user may change it, clears the suggested-answer
 * flag, records or clears who verified it, and saves through Posts.UpdatePost. Visible shows the
 * control to users holding Forum_MarkAsAnswer, and to a question thread's author for its replies.
 * DataSource falls back to the current post from the page context.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using CommunityServer.Controls;
using CommunityServer.Components;
using CommunityServer.Discussions.Components;

namespace CommunityServer.Discussions.Controls
{
    public class ForumPostAnswerToggleButton : PreTemplatedToggleButtonBase
    {
        /// <summary>
        /// Cached answer state; _isOnLoaded records whether _isOn has been filled for this
        /// instance.
        /// </summary>
        private bool _isOn = false;
        private bool _isOnLoaded = false;
        private ForumPost _forumPost;

        protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
        }

        public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
        }

        public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
        {
            control.Controls.Add(new LiteralControl("..."));
        }

        protected override bool IsOn
        {
            get
            {
                if (!_isOnLoaded && DataSource != null)
                {
                    ForumPost post = DataSource as ForumPost;

                    CSControlUtility.Instance().GetCurrentCSContext(Page);

                    // Tests the Answer bit alone, so a status holding Answer plus other flags
                    // still reads as on.
                    _isOn = ((post.PostStatus & PostStatus.Answer) == PostStatus.Answer);
                    _isOnLoaded = true;
                }

                return _isOn;
            }
            set
            {
                if (DataSource != null)
                {
                    ForumPost post = DataSource as ForumPost;
                    CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

                    // Reloads the post by ID so the change works on the stored status, not the
                    // bound copy.
                    post = Posts.GetPost(post.PostID, csContext.User.UserID, false, false, false);

					Thread thread = ForumControlUtility.Instance().GetCurrentThread(this);

					// Nothing happens when the requested state already matches, e.g. setting true
					// on a post already marked.
					if(((post.PostStatus & PostStatus.Answer) == PostStatus.Answer) != value)
					{
						// Accepts a user with Forum_MarkAsAnswer or the thread's author. Unlike
						// Visible, it does not check thread type, the thread-status setting or
						// post level. On refusal it returns without touching the cached state.
						if (!Permissions.ValidatePermissions(post.Forum, Permission.Forum_MarkAsAnswer, csContext.User, post) && (thread == null || csContext.User.UserID != thread.AuthorID))
							return;

						// Any change of answer state drops the suggested-answer flag.
						if ((post.PostStatus & PostStatus.IsSuggestedAnswer) == PostStatus.IsSuggestedAnswer)
							post.PostStatus &= ~PostStatus.IsSuggestedAnswer;

						// Tested before the flip: an answer being unmarked loses both user IDs,
						// while a post being marked records the current user as verifier.
						if ((post.PostStatus & PostStatus.Answer) == PostStatus.Answer)
						{
							post.AnswerVerifiedByUserId = 0;
							post.AnswerSuggestedByUserId = 0;
						}
						else
							post.AnswerVerifiedByUserId = csContext.User.UserID;

						// XOR flips only the Answer bit, so set becomes clear and clear becomes
						// set.
						post.PostStatus ^= PostStatus.Answer;

						Posts.UpdatePost(post, csContext.User.UserID);

						// Refreshes the cache from the saved post so IsOn reads the new state.
						_isOn = ((post.PostStatus & PostStatus.Answer) == PostStatus.Answer);
						_isOnLoaded = true;
					}
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            this.EnableChangeStateCallback = true;
            base.OnInit(e);
        }

        public override bool Visible
        {
            get
            {
                ForumPost post = DataSource as ForumPost;
                // Recomputed on each read: reset to false, then set true only if a rule below
                // passes, so any value assigned earlier is overwritten.
                this.Visible = false;
                if (post != null)
                {
                    CSContext csContext = ForumControlUtility.Instance().GetCurrentCSContext(this.Page);
                    Thread thread = ForumControlUtility.Instance().GetCurrentThread(this);

                    // A missing post stays hidden. Otherwise, a user holding Forum_MarkAsAnswer
                    // always sees the control. A question thread's author sees it on posts with
                    // PostLevel above 1 when thread status is enabled.
                    if (Permissions.ValidatePermissions(post.Forum, Permission.Forum_MarkAsAnswer, csContext.User, post))
                    {
                        //Always allows users to toggle the status, if they're a moderator of the forum.
                        this.Visible = true;
                    }
                    else if (thread != null && thread.ThreadType == ThreadType.Question && ForumConfiguration.Instance().EnableThreadStatus && csContext.User.UserID == thread.AuthorID && post.PostLevel > 1)
                    {
                        //The author of a question thread may toggle the status of replies.
                        this.Visible = true;
                    }
                }

                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        /// <summary>
        /// Sets the data source for the control.
        /// </summary>
        /// <value>The data source.</value>
        /// <remarks>
        /// The data source can also be set via a <c>Databind()</c> method.
        /// </remarks>
        /// <seealso cref="ReflectedProperty">Data Property</seealso>
        /// <exception cref="InvalidCastException">The data source is not a valid <see cref="ForumPost"/>.</exception>
        [Browsable(false)]
        public override object DataSource 
        {
            get
            {
                if (_forumPost == null)
                    _forumPost = ForumControlUtility.Instance().GetCurrentForumPost(this);

                return _forumPost;
            }
            set
            {
                // Anything but a ForumPost, including null, throws InvalidCastException.
                if (value is ForumPost)
                    _forumPost = value as ForumPost;
                else
                    throw new InvalidCastException("DataSource must be a valid ForumPost object");
            }
        }

    }
}
