/*
 * A templated control that moves a post out of its thread into a forum the user picks, through
 * Moderate.ThreadSplit. OnInit requires a return URL, loads the post named by the PostID query
 * value and checks the user's split permission before anything else runs. AttachChildControls
 * finds the template's controls by ID and wires the split and cancel buttons. DataBind, run only
 * on the first request, fills the display fields from the post. Display code tolerates missing
 * template controls, but the split handler uses the subject box, forum list, validator and email
 * checkbox directly.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using CommunityServer.Controls;
using CommunityServer.Discussions.Components;
using CommunityServer.Components;



namespace CommunityServer.ControlPanel.Controls
{
    /// <summary>
    /// The ThreadSplit control will allow for a thread to be separated from the others in its threadset.
    /// </summary>
    public class ThreadSplit : TemplatedWebControl
    {
        private CSContext csContext = CSContext.Current;
        private TextBox subject;
        private Label hasReplies;
        private Label postedBy;
        private Label body;
        private ForumListBox moveTo;
        private CheckBox sendEmail;
        private IButton cancelMove;
        private IButton move;
        private RequiredFieldValidator moveToValidator;
        private ForumPost postToMove = null;

        protected override void OnInit(EventArgs e)
        {
            // A missing return URL stops the page with an invalid-parameter error; the cancel
            // button redirects to this URL.
            if (csContext.ReturnUrl == null)
            {
                throw new CSException(CSExceptionType.InvalidParameter);
            }

            // Loaded during init so the permission check runs before template binding and before
            // any button event.
            postToMove = Posts.GetPost(csContext.GetIntFromQueryString("PostID", -1), csContext.User.UserID);
            // Checks the Post_Split permission on the post's section for the current user before
            // the page continues.
            Permissions.AccessCheck(postToMove.Section, Permission.Post_Split, csContext.User, postToMove);
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {

            // Binding only on the first request keeps the user's edited subject and chosen forum
            // across the postback.
            if (!(Page.IsPostBack))
            {
                DataBind();
            }

            base.OnLoad(e);
        }

        public override void DataBind()
        {
            base.DataBind();

            if (subject != null)
            {
                subject.Text = postToMove.Subject;
            }

            if (hasReplies != null)
            {
                // For example, a post with 3 replies shows the localized Yes followed by " (3) ".
                if (postToMove.Replies > 0)
                {
                    hasReplies.Text = CommunityServer.Components.ResourceManager.GetString("Yes") + " (" + postToMove.Replies + ") ";
                }
                else
                {
                    hasReplies.Text = CommunityServer.Components.ResourceManager.GetString("No");
                }
            }

            if (postedBy != null)
            {
                postedBy.Text = postToMove.User.DisplayName + " ";
            }

            if (body != null)
            {
                body.Text = postToMove.FormattedBody;
            }

            if (cancelMove != null)
            {
                cancelMove.Text = CommunityServer.Components.ResourceManager.GetString("MovePost_CancelMove");
            }

            if (move != null)
            {
                move.Text = CommunityServer.Components.ResourceManager.GetString("ThreadSplit_SplitThread");
            }

            if (sendEmail != null)
            {
                sendEmail.Text = CommunityServer.Components.ResourceManager.GetString("ThreadSplit_SendUserEmail");
            }
        }

        /// <summary>
        /// Controls are looked up by fixed IDs in the template. Missing ones stay null, and the
        /// direct casts throw if a control with that ID has a different type.
        /// </summary>
        protected override void AttachChildControls()
        {
            subject = (TextBox)FindControl("Subject");
            hasReplies = (Label)FindControl("HasReplies");
            postedBy = (Label)FindControl("PostedBy");
            body = (Label)FindControl("Body");
            moveTo = (ForumListBox)FindControl("MoveTo");
            cancelMove = FindButton("CancelMove");
            move = FindButton("MovePost");
            moveToValidator = (RequiredFieldValidator)FindControl("MoveToValidator");
            sendEmail = (CheckBox)FindControl("SendUserEmail");

            InitializeChildControls();
        }

        private void InitializeChildControls()
        {
            if (move != null)
            {
                move.Click += new EventHandler(SplitThread_Click);
            }


            if (cancelMove != null)
            {
                cancelMove.Click += new EventHandler(Cancel_Click);
            }
        }

        private void SplitThread_Click(object sender, EventArgs e)
        {
            // A forum value of 0 means none was chosen. The validator is marked invalid so its
            // message shows, and nothing is moved.
            if (moveTo.SelectedForum == 0)
            {
                this.moveToValidator.IsValid = false;
                return;
            }

            // A changed subject is saved before the split, so the post already has the new subject
            // when ThreadSplit runs.
            if (subject.Text != this.postToMove.Subject)
            {
                this.postToMove.Subject = subject.Text;
                Posts.UpdatePost(this.postToMove, csContext.User.UserID);
            }


            Moderate.ThreadSplit(postToMove, moveTo.SelectedForum, csContext.User.UserID, sendEmail.Checked);

            // Redirects to the post's own URL, using PostID from the query string, then ends the
            // response.
            HttpContext.Current.Response.Redirect(Globals.GetSiteUrls().Post(csContext.GetIntFromQueryString("PostID", -1)));
            HttpContext.Current.Response.End();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            // Cancel returns to the ReturnUrl that OnInit required to be present.
            HttpContext.Current.Response.Redirect(csContext.ReturnUrl);
            HttpContext.Current.Response.End();
        }
    }
}
