/*
 * Shows and handles three answer buttons on a forum post: suggest as answer, verify as answer, and
 * mark as not an answer. AttachChildControls finds the buttons by the IDs kept in view state and
 * wires their clicks. DataBind shows or hides each button based on the post's IsAnswer and
 * SuggestedAnswer flags and on whether the user holds PostAsAnswer permission or wrote the thread.
 * Each click handler reloads the post, changes its status flags and answer-user fields, saves it
 * with Posts.UpdatePost, and then runs SuccessActions if they are set.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Runtime;

using CommunityServer.Discussions.Components;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Discussions.Controls
{
    /// <summary>
    /// Represents the Suggest, Accept, and Reject Answers buttons on the thread
    /// </summary>
    public class ForumPostStatusAnswerForm : CommunityServer.Controls.WrappedFormBase
    {

        #region Public Properties

        /// <summary>
        /// These fields are assigned in AttachChildControls. DataBind and the click handlers
        /// dereference all three without checking for null.
        /// </summary>
        protected CommunityServer.Controls.IButton SuggestAnswer;
        protected CommunityServer.Controls.IButton VerifyAnswer;
        protected CommunityServer.Controls.IButton NotAnswer;

        private Actions _successActions = null;

        [Description("Defines the action to take after the form is processed successfully")]
        [DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty), Browsable(false)]
        public virtual Actions SuccessActions
        {
            get { return _successActions; }
            set
            {
                // Replacing the actions first detaches the old instance from Controls, so only the
                // current one remains a child.
                if (_successActions != null)
                    Controls.Remove(_successActions);

                _successActions = value;

                if (_successActions != null)
                    Controls.Add(_successActions);
            }
        }

        public string SuggestAnswerButtonId
        {
            // A missing view-state entry reads back as an empty string rather than null.
            get { return (string)(ViewState["SuggestAnswerButtonId"] ?? string.Empty); }
            set { ViewState["SuggestAnswerButtonId"] = value; }
        }

        public string VerifyAnswerButtonId
        {
            get { return (string)(ViewState["VerifyAnswerButtonId"] ?? string.Empty); }
            set { ViewState["VerifyAnswerButtonId"] = value; }
        }

        public string NotAnswerButtonId
        {
            get { return (string)(ViewState["NotAnswerButtonId"] ?? string.Empty); }
            set { ViewState["NotAnswerButtonId"] = value; }
        }

        #endregion

        #region Public Methods

        protected override void AttachChildControls()
        {
            // Each ID must resolve to an IButton inside this form; if any of the three does not,
            // the check below throws InvalidOperationException.
            SuggestAnswer = ForumControlUtility.Instance().FindButtonControl(this, SuggestAnswerButtonId);
            VerifyAnswer = ForumControlUtility.Instance().FindButtonControl(this, VerifyAnswerButtonId);
            NotAnswer = ForumControlUtility.Instance().FindButtonControl(this, NotAnswerButtonId);

            if (SuggestAnswer == null || VerifyAnswer == null || NotAnswer == null)
            {
                throw new InvalidOperationException("SuggestButtonId, VerifyAnswerButtonId, and NotAnswerButtonId must be valid IButton control to render a ForumPostStatusAnswerForm");
            }

            SuggestAnswer.Click += new EventHandler(SuggestAnswer_Click);
            // With CausesValidation turned off, the Page.IsValid guard at the top of each click
            // handler always short-circuits, so only IsValid() is checked.
            SuggestAnswer.CausesValidation = false;

            VerifyAnswer.Click += new EventHandler(VerifyAnswer_Click);
            VerifyAnswer.CausesValidation = false;

            NotAnswer.Click += new EventHandler(NotAnswer_Click);
            NotAnswer.CausesValidation = false;
        }

        protected override void AddPropertyControls()
        {
            // The success actions are added as a child before the base class adds its property
            // controls.
            if (SuccessActions != null)
                Controls.Add(SuccessActions);

            base.AddPropertyControls();
        }

        public override void DataBind()
        {
            base.DataBind();

            // For anonymous users the form is hidden, but binding continues below and still sets
            // the visibility of each button.
            if (ForumControlUtility.Instance().GetCurrentCSContext(Page).User.IsAnonymous)
            {
                
                AutomatedVisible = false;
            }

            CSContext context = CSControlUtility.Instance().GetCurrentCSContext(Page);
            Thread thread = ForumControlUtility.Instance().GetCurrentThread(this);
            ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);

            // Without a current post there is nothing to act on, so the form is hidden and no
            // button is touched.
            if (post == null)
            {
                AutomatedVisible = false;
                return;
            }

            // The post is reloaded by ID for the current user before its status flags are read.
            post = Posts.GetPost(post.PostID, context.User.UserID, false, false, false);

            // An accepted answer cannot be suggested or verified again. Only Not Answer can
            // remain, and only for a user with PostAsAnswer permission or the thread's author.
            if ((post.PostStatus & PostStatus.IsAnswer) == PostStatus.IsAnswer)
            {
                VerifyAnswer.Visible = false;
                SuggestAnswer.Visible = false;

                if (Permissions.ValidatePermissions(post.Forum, Permission.PostAsAnswer, context.User, post) || (thread != null && context.User.UserID == thread.AuthorID))
                {
                    NotAnswer.Visible = true;
                }
                else
                {
                    NotAnswer.Visible = false;
                }
            }
            else if ((post.PostStatus & PostStatus.SuggestedAnswer) == PostStatus.SuggestedAnswer)
            {
                // A suggested post cannot be suggested again. Verify and Not Answer appear
                // together, and only for a user who may mark answers.
                SuggestAnswer.Visible = false;

                if (Permissions.ValidatePermissions(post.Forum, Permission.PostAsAnswer, context.User, post) || (thread != null && context.User.UserID == thread.AuthorID))
                {
                    NotAnswer.Visible = true;
                    VerifyAnswer.Visible = true;
                }
                else
                {
                    NotAnswer.Visible = false;
                    VerifyAnswer.Visible = false;
                }
            }
            else
            {
                // With neither flag set there is nothing to reject. The thread author cannot
                // suggest but may verify directly. For example, an author without PostAsAnswer
                // sees only Verify, while a non-author with that permission sees Suggest and
                // Verify.
                NotAnswer.Visible = false;

                if (thread != null && context.User.UserID == thread.AuthorID)
                {
                    SuggestAnswer.Visible = false;
                }
                else
                {
                    SuggestAnswer.Visible = true;
                }

                if (Permissions.ValidatePermissions(post.Forum, Permission.PostAsAnswer, context.User, post) || (thread != null && context.User.UserID == thread.AuthorID))
                {
                    VerifyAnswer.Visible = true;
                }
                else
                {
                    VerifyAnswer.Visible = false;
                }
            }
        }

        protected virtual void SuggestAnswer_Click(object sender, EventArgs e)
        {
            if (SuggestAnswer.CausesValidation && !Page.IsValid)
                return;

            if (!IsValid())
                return;

            EnsureChildControls();

            ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            post = Posts.GetPost(post.PostID, csContext.User.UserID, false, false, false);

            // The anonymous check comes after the reload. An anonymous click changes nothing and
            // also skips SuccessActions.
            if (csContext.User.IsAnonymous)
                return;

            // The update runs only when neither flag is set, so the XOR always sets
            // SuggestedAnswer. A post that is already suggested or accepted is left unsaved, but
            // SuccessActions still run.
            if ((post.PostStatus & PostStatus.SuggestedAnswer) != PostStatus.SuggestedAnswer && (post.PostStatus & PostStatus.IsAnswer) != PostStatus.IsAnswer)
            {
                post.PostStatus ^= PostStatus.SuggestedAnswer;
                post.AnswerSuggestedByUserId = csContext.User.UserID;
                Posts.UpdatePost(post, csContext.User.UserID);
            }

            if (SuccessActions != null)
                SuccessActions.Execute(this, null);

        }

        protected virtual void VerifyAnswer_Click(object sender, EventArgs e)
        {
            if (VerifyAnswer.CausesValidation && !Page.IsValid)
                return;

            if (!IsValid())
                return;

            EnsureChildControls();

            ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            post = Posts.GetPost(post.PostID, csContext.User.UserID, false, false, false);

            if (csContext.User.IsAnonymous)
                return;

            if (!CanMarkAnswer(post, csContext))
                return;

            // Verifying consumes the suggestion by clearing SuggestedAnswer. If there was no
            // suggestion, the verifier is also recorded as the suggester.
            if ((post.PostStatus & PostStatus.SuggestedAnswer) == PostStatus.SuggestedAnswer)
                post.PostStatus ^= PostStatus.SuggestedAnswer;
            else
                post.AnswerSuggestedByUserId = csContext.User.UserID;

            // The XOR runs only while IsAnswer is clear, so it always sets the bit. Verifying a
            // post that is already accepted keeps the original verifier but still saves the post.
            if ((post.PostStatus & PostStatus.IsAnswer) != PostStatus.IsAnswer)
            {
                post.PostStatus ^= PostStatus.IsAnswer;
                post.AnswerVerifiedByUserId = csContext.User.UserID;
            }

            Posts.UpdatePost(post, csContext.User.UserID);

            if (SuccessActions != null)
                SuccessActions.Execute(this, null);
        }

        protected virtual void NotAnswer_Click(object sender, EventArgs e)
        {
            if (NotAnswer.CausesValidation && !Page.IsValid)
                return;

            if (!IsValid())
                return;

            EnsureChildControls();

            ForumPost post = ForumControlUtility.Instance().GetCurrentForumPost(this);
            CSContext csContext = CSControlUtility.Instance().GetCurrentCSContext(Page);

            post = Posts.GetPost(post.PostID, csContext.User.UserID, false, false, false);

            if (csContext.User.IsAnonymous)
                return;

            if (!CanMarkAnswer(post, csContext))
                return;

            // Each bit is toggled only after it is found set, so both flags end up clear. For
            // example, a status with both SuggestedAnswer and IsAnswer set loses both, and any
            // other flags stay untouched.
            if ((post.PostStatus & PostStatus.SuggestedAnswer) == PostStatus.SuggestedAnswer)
                post.PostStatus ^= PostStatus.SuggestedAnswer;

            if ((post.PostStatus & PostStatus.IsAnswer) == PostStatus.IsAnswer)
                post.PostStatus ^= PostStatus.IsAnswer;

            // Zero clears the recorded suggester and verifier along with the flags.
            post.AnswerSuggestedByUserId = 0;
            post.AnswerVerifiedByUserId = 0;

            Posts.UpdatePost(post, csContext.User.UserID);

            if (SuccessActions != null)
                SuccessActions.Execute(this, null);
        }

        /// <summary>
        /// This is the same rule DataBind uses to show Verify and Not Answer: PostAsAnswer
        /// permission on the post's forum, or authorship of the current thread.
        /// </summary>
        private bool CanMarkAnswer(ForumPost post, CSContext context)
        {
            Thread thread = ForumControlUtility.Instance().GetCurrentThread(this);
            return Permissions.ValidatePermissions(post.Forum, Permission.PostAsAnswer, context.User, post) || (thread != null && context.User.UserID == thread.AuthorID);
        }

        #endregion
    }
}
