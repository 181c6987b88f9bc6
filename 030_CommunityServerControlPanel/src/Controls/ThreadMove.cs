/*
 * Templated control that moves a forum post, identified by the PostID query string, to a forum
 * chosen in a list box. OnInit loads the post and checks the Move_Thread permission.
 * AttachChildControls finds the template's controls and wires the two buttons, and DataBind fills
 * the labels on the first request. Moving and cancelling both redirect to the context's ReturnUrl,
 * so the control needs one to run.
 */
namespace CommunityServer.ControlPanel.Controls
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using CommunityServer.Controls;
	using CommunityServer.Components;
	using CommunityServer.Discussions.Components;


	public class ThreadMove : TemplatedWebControl
	{

		private Label subject;
		private Label hasReplies;
		private Label postedBy;
		private ForumListBox moveTo;
		private CheckBox sendEmail;
		private IButton cancelMove;
		private IButton move;
		private RequiredFieldValidator moveToValidator;

		private CSContext		csContext;
		private ForumPost		postToMove;

		protected override void OnInit(EventArgs e)
		{
			csContext = CSContext.Current;
			// Without a ReturnUrl neither button would have a destination, so the control refuses
			// to run.
			if(csContext.ReturnUrl == null)
				throw new CSException(CSExceptionType.UnknownError);

			// A missing PostID gives -1 for GetPost; the access check then decides whether the
			// current user may move this post within its section.
			postToMove = Posts.GetPost(csContext.GetIntFromQueryString("PostID",-1),csContext.User.UserID);
			Permissions.AccessCheck(postToMove.Section,Permission.Move_Thread, csContext.User, postToMove);


			base.OnInit(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!Page.IsPostBack)
			{
				this.DataBind();
			}
			
			base.OnLoad(e);
		}

		public override void DataBind()
		{
			base.DataBind();
			

			// Each template control is optional, so every assignment is guarded by a null check.
			if(subject != null)
				subject.Text = postToMove.Subject;

			if(hasReplies != null)
			{
				if(postToMove.Replies > 0)
					hasReplies.Text = ResourceManager.GetString("Yes");
				else
					hasReplies.Text = ResourceManager.GetString("No");
			}

			if(postedBy != null)
				postedBy.Text = postToMove.User.DisplayName + " ";

			if(cancelMove != null)
				((ITextControl)cancelMove).Text = ResourceManager.GetString("MovePost_CancelMove");

			if(move != null)
				((ITextControl)move).Text = ResourceManager.GetString("MovePost_MovePost");

			if(this.sendEmail != null)
				this.sendEmail.Text = ResourceManager.GetString("MovePost_SendUserEmail");
		}

		protected override void AttachChildControls()
		{
			subject = (Label)FindControl("Subject");
			hasReplies = (Label)FindControl("HasReplies");
			postedBy = (Label)FindControl("PostedBy");

			moveTo = (ForumListBox)FindControl("MoveTo");
			cancelMove = FindButton("CancelMove");
			move = FindButton("MovePost");
			moveToValidator = (RequiredFieldValidator)FindControl("MoveToValidator");
			this.sendEmail = (CheckBox)this.FindControl("SendUserEmail");
			
			InitializeChildControls();
		}

		private void InitializeChildControls()
		{
			if(cancelMove != null)
				cancelMove.Click += new System.EventHandler(Cancel_Click);

			if(move != null)
				move.Click += new System.EventHandler(MoveThread_Click);
		}

		private void MoveThread_Click(Object sender, EventArgs e)
		{
			// A SelectedForum of 0 means no forum was picked; the validator is marked invalid so
			// its message shows and nothing is moved.
			if (this.moveTo.SelectedForum == 0){
				moveToValidator.IsValid = false;
				return;
			}

			Moderate.MovePost(this.postToMove, this.moveTo.SelectedForum, this.csContext.User.UserID, this.sendEmail.Checked);
			// The move changes which forum the post belongs to, so the cached post-to-forum table
			// is dropped before redirecting.
			CSCache.Remove("PostToForumLookUpTable");
			HttpContext.Current.Response.Redirect(csContext.ReturnUrl);
			HttpContext.Current.Response.End();
		}

		private void Cancel_Click(Object sender, EventArgs e)
		{
			moveToValidator.IsValid = true;
			CSContext.Current.Context.Response.Redirect(csContext.ReturnUrl, true);
		}
	}
}
